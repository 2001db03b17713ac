demo delta 267 to 268 for the portal stand-in
