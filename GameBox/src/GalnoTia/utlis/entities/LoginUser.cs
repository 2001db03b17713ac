using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalnoTia.Utils;
using GameBox.Utils;
using System;
using System.Collections.Generic;
using System.IO;
namespace GalnoTia.utlis.entities
{
  public class LoginUser
  {
    public string token;
    public string username;
    public string pwd;
    public string remember;
    public string automatic;
    public string uid;
    public string type;
    public bool isMain = false;

    /// <summary>
    /// token, username, pwd and type must be present Base64 strings. A missing remember or
    /// automatic becomes "", which decodes to "", and an empty uid is not decoded. username is
    /// decoded as UTF-8 and the rest with Encoding.Default.
    /// </summary>
    public LoginUser(string json, bool isMain)
    {
      JObject data = JObject.Parse(json);
      token = (string)data["token"];
      token = System.Text.Encoding.Default.GetString(Convert.FromBase64String(token));
      username = (string)data["username"];
      username = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(username));
      pwd = (string)data["pwd"];
      pwd = System.Text.Encoding.Default.GetString(Convert.FromBase64String(pwd));
      remember = data.ContainsKey("remember") ? (string)data["remember"] : "";
      remember = System.Text.Encoding.Default.GetString(Convert.FromBase64String(remember));
      automatic = data.ContainsKey("automatic") ? (string)data["automatic"] : "";
      automatic = System.Text.Encoding.Default.GetString(Convert.FromBase64String(automatic));
      uid = data.ContainsKey("uid") ? (string)data["uid"] : "";
      if (uid != "")
      {
        uid = System.Text.Encoding.Default.GetString(Convert.FromBase64String(uid));
      }
      type = (string)data["type"];
      type = System.Text.Encoding.Default.GetString(Convert.FromBase64String(type));
      this.isMain = isMain;
    }

    /// <summary>
    /// Same decoding as above, and isMain must also be present. For type "oas" this also rewrites
    /// the login cache file.
    /// </summary>
    public LoginUser(JObject data)
    {
      token = (string)data["token"];
      token = System.Text.Encoding.Default.GetString(Convert.FromBase64String(token));
      username = (string)data["username"];
      username = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(username));
      pwd = (string)data["pwd"];
      pwd = System.Text.Encoding.Default.GetString(Convert.FromBase64String(pwd));
      remember = data.ContainsKey("remember") ? (string)data["remember"] : "";
      remember = System.Text.Encoding.Default.GetString(Convert.FromBase64String(remember));
      automatic = data.ContainsKey("automatic") ? (string)data["automatic"] : "";
      automatic = System.Text.Encoding.Default.GetString(Convert.FromBase64String(automatic));
      uid = data.ContainsKey("uid") ? (string)data["uid"] : "";
      if (uid != "")
      {
        uid = System.Text.Encoding.Default.GetString(Convert.FromBase64String(uid));
      }
      type = (string)data["type"];
      type = System.Text.Encoding.Default.GetString(Convert.FromBase64String(type));
      isMain = (bool)data["isMain"];

      if (type == "oas")
      {
        // The cache entry keeps the original Base64 values, not the decoded ones. pwd is stored
        // only when remember decodes to "true", and token and uid are never stored.
        JObject user = new JObject();
        user["type"] = (string)data["type"];
        user["username"] = (string)data["username"];
        if (remember == "true")
        {
          user["pwd"] = (string)data["pwd"];
        }
        user["remember"] = (string)data["remember"];
        user["automatic"] = (string)data["automatic"];

        string path = GameGlobal.share.gameConfig.loginUserCachePath();
        // Creates an empty file so the read below succeeds the first time.
        if (!File.Exists(path))
        {
          string dirPath = Path.GetDirectoryName(path);
          if (!Directory.Exists(dirPath))
          {
            Directory.CreateDirectory(dirPath);
          }
          FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
          fs.Close();
        }
        List<JObject> loginArray = null;
        string json = File.ReadAllText(path);
        // An empty file means no saved list, so there is nothing to decrypt.
        if (json.Length > 0)
        {
          json = AESHelper.AesDecrypt(json, GameGlobal.share.gameConfig.userSecretKey);
          loginArray = JsonConvert.DeserializeObject<List<JObject>>(json);
        }

        // Also reached when the decrypted JSON is "null".
        if (loginArray == null)
        {
          loginArray = new List<JObject>();
          loginArray.Add(user);
        }
        else
        {
          List<JObject> newLoginArray = new List<JObject>();
          foreach (var item in loginArray)
          {
            string _username = (string)item["username"];
            _username = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(_username));
            // Earlier entries for the same decoded username are dropped and this one goes first,
            // so the list runs newest first. A saved entry without username throws on decode.
            if (_username != username)
            {
              newLoginArray.Add(item);
            }
          }
          newLoginArray.Insert(0, user);
          loginArray = newLoginArray;
        }

        string _json = JsonConvert.SerializeObject(loginArray);
        _json = AESHelper.AesEncrypt(_json, GameGlobal.share.gameConfig.userSecretKey);
        // The whole list is re-encrypted and replaces the file contents.
        File.WriteAllText(path, _json);
      }
    }
  }
}
