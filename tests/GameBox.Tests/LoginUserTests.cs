using System.Collections.Generic;
using GalnoTia.utlis.entities;
using GameBox.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GameBox.Tests
{
    /// <summary>The login bridge's user and local-storage request: their Base64 JSON, and the AES cache of saved logins.</summary>
    public class LoginUserTests
    {
        private static JObject login(string username, string pwd, string remember, string type = "oas")
        {
            return new JObject
            {
                ["token"] = Setup.B64("tok-" + username),
                ["username"] = Setup.B64(username),
                ["pwd"] = Setup.B64(pwd),
                ["remember"] = Setup.B64(remember),
                ["automatic"] = Setup.B64("false"),
                ["type"] = Setup.B64(type),
                ["isMain"] = true
            };
        }

        [Fact]
        public void DecodesTheBridgesBase64Json()
        {
            JObject json = login("naruto01", "secret", "true", "fb");
            json.Remove("remember");
            json["uid"] = Setup.B64("42");
            LoginUser user = new LoginUser(json.ToString(), false);

            Assert.Equal("tok-naruto01", user.token);
            Assert.Equal("naruto01", user.username);
            Assert.Equal("secret", user.pwd);
            Assert.Equal("", user.remember);
            Assert.Equal("false", user.automatic);
            Assert.Equal("42", user.uid);
            Assert.Equal("fb", user.type);
            Assert.False(user.isMain);
        }

        [Fact]
        public void LocalStorageRequestKeepsItsValueAndItsCallbackApart()
        {
            LocalStorage storage = new LocalStorage(new JObject
            {
                ["action"] = Setup.B64("set"), ["type"] = Setup.B64("local"), ["key"] = Setup.B64("server"),
                ["value"] = Setup.B64("s12"), ["callback"] = "window.onStorage"
            });

            Assert.Equal("s12", storage.value);
            Assert.Equal("window.onStorage", storage.callback);
        }

        [Fact]
        public void TheLoginCacheKeepsItsUsersUnderEachGamesConfiguredKey()
        {
            string users = JsonConvert.SerializeObject(new List<JObject> { login("alice", "pw-a", "true") });
            foreach (string gameId in new[] { "naruto", "lo" })
            {
                string key = GameConfig.readConfig(gameId).userSecretKey;
                string cache = AESHelper.AesEncrypt(users, key);

                Assert.DoesNotContain(Setup.B64("alice"), cache);
                Assert.Equal(users, AESHelper.AesDecrypt(cache, key));
                Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => AESHelper.AesDecrypt(cache, new string('k', key.Length)));
            }
        }
    }
}
