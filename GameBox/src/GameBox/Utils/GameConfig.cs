using System;
using System.IO;
using GalnoTia.utlis.entities;
using Newtonsoft.Json;

namespace GameBox.Utils
{
    /// <summary>
    /// One game's settings, read from Config/&lt;gameId&gt;.json beside the program. The pages
    /// are served under playHost; the user's files are kept under the roaming application data.
    /// </summary>
    class GameConfig
    {
        public string gameId;
        public string gameName;
        public string language;
        public string playHost;
        public string webVersion;
        /// <summary>The AES key of the login and account caches: 16, 24 or 32 characters.</summary>
        public string userSecretKey;
        public string clientVersion;
        public string copyright;
        public string aboutImageName;
        /// <summary>
        /// Maps the JSON key "officialHost" onto this private field, which is read through
        /// officialHost().
        /// </summary>
        [JsonProperty("officialHost")]
        private string official = null;

        /// <summary>
        /// Reads Config\&lt;gameId&gt;.json beside the executable. A missing file makes
        /// File.ReadAllText throw, and keys absent from the JSON leave their fields null.
        /// </summary>
        public static GameConfig readConfig(string gameId)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", gameId + ".json");
            return JsonConvert.DeserializeObject<GameConfig>(File.ReadAllText(path));
        }

        public string officialHost()
        {
            return official;
        }

        public string loginUrl()
        {
            return page("login");
        }

        public string accountsUrl()
        {
            return page("accounts");
        }

        public string aboutUrl()
        {
            return page("about");
        }

        /// <summary>The server list, which the login user's token opens.</summary>
        public string playUrl(LoginUser loginUser)
        {
            // The token is escaped because it goes into the query string as a value.
            return officialHost() + "/serverlist/?gameid=" + gameId + "&token=" + Uri.EscapeDataString(loginUser.token);
        }

        public string updateClientUrl()
        {
            return playHost + "/gamebox/api/client/update?gameid=" + gameId + "&version=" + clientVersion;
        }

        public string loginUserCachePath()
        {
            return userFile("loginUser.dat");
        }

        public string accountsCachePath()
        {
            return userFile("accounts.dat");
        }

        public string updateShowedPath()
        {
            return userFile("updateShowed.txt");
        }

        public string closeGameCachePath()
        {
            return userFile("closeGame.flag");
        }

        public string browserCachePath()
        {
            return userFile("Cache");
        }

        private string page(string name)
        {
            // Builds <playHost>/gamebox/<webVersion>/<name>.html?gameid=<gameId>&lang=<language>.
            // Login, accounts and about differ only in name.
            return playHost + "/gamebox/" + webVersion + "/" + name + ".html?gameid=" + gameId + "&lang=" + language;
        }

        private string userFile(string name)
        {
            // Gives ApplicationData\GameBox\<gameId>\<name>, so each game keeps its own folder.
            // Nothing here creates that folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GameBox", gameId, name);
        }
    }
}
