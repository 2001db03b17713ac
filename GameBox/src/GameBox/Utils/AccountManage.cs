/*
 * Keeps a process-wide cache of login accounts. Each Account pairs one Zhuhao record with a list
 * of Xiaohao records and a list of Playlist entries, and the whole list is stored as AES-encrypted
 * JSON in a cache file. The single AccountManage instance tracks the selected account through
 * nowon and mirrors that account's records into m_MainUser and m_SmallUser. AddMainUser reloads
 * the file, selects or appends the account and refreshes the mirror. The other editors change the
 * mirror and the stored account in memory, and only SaveFile writes them back.
 */
using GameBox.UI.Main.From;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalnoTia.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GalnoTia.utlis.entities;

namespace GameBox.Utils {
    /// <summary>
    /// Field names are the JSON property names. The empty defaults make unset fields serialize as
    /// "" rather than null.
    /// </summary>
    public class UserMsg {
        public string type = "";
        public string username = "";
        public string pwd = "";
        public string remember = "";
        public string automatic = "";
        public string service_area = "";
        public string discription_ = "";
        public string url = "";
    }

    /// <summary>
    /// Zhuhao and Xiaohao carry identical fields; they are told apart only by where they are
    /// stored.
    /// </summary>
    public class Zhuhao : UserMsg{
        public Zhuhao(string type , string username , string pwd , string remember , string automatic , string service_area = "" , string desc = "") {
            this.type = type;
            this.username = username;
            this.pwd = pwd;
            this.remember = remember;
            this.automatic = automatic;
            this.service_area = service_area;
            this.discription_ = desc;
        }
    }

    public class Xiaohao : UserMsg {
        public Xiaohao(string type, string username, string pwd, string remember, string automatic, string service_area="",string desc = ""){
            this.type = type;
            this.username = username;
            this.pwd = pwd;
            this.remember = remember;
            this.automatic = automatic;
            this.service_area = service_area;
            this.discription_ = desc;
        }
    }

    /// <summary>
    /// A flat record kept in Account.playlist; every field is a string.
    /// </summary>
    public class Playlist {
        public string server_sid = "";
        public string server_type="";
        public string server_area = "";
        public string server_prex = "";
        public string server_name="";
        public string fullname="";
        public string valid="";
        public string recommand="";
        public string url="";
        public string merger="";
        public string start_time="";
        public string server_id="";
        public string level="";
        public string first_login_time="";
        public string last_login_time="";
        public string gameid="";
        public string language = "";
        public string name = "";
        public string ico = "";

    }

    public class Account {
        public Zhuhao zhuhao;
        public List<Xiaohao> xiaohao = new List<Xiaohao>();
        public List<Playlist> playlist = new List<Playlist>();
        /// <summary>
        /// Holds Base64 of "true" or "false". AddMainUser sets it to true only on the account being
        /// logged in.
        /// </summary>
        public string active_of_this_user;

        public Account() {
        }
        /// <summary>
        /// A null xh or pl leaves that list empty rather than holding a null entry.
        /// </summary>
        public Account(Zhuhao zh, Xiaohao xh, Playlist pl,string active) {
            this.zhuhao = zh;
            if (xh != null)
                this.xiaohao.Add(xh);
            if(pl!=null)
                this.playlist.Add(pl);

            this.active_of_this_user = active;
        }
    }

    class AccountManage {
        /// <summary>
        /// Created lazily by getInstance. fp is read from the game config at that moment, so the
        /// config must be loaded before the first call.
        /// </summary>
        private static AccountManage singleInstance;
        private string fp = GalnoTia.Utils.GameGlobal.share.gameConfig.accountsCachePath();

        public Zhuhao m_MainUser = null;
        /// <summary>
        /// This is a separate list from the stored account's xiaohao list, so additions and
        /// removals are made on both.
        /// </summary>
        public List<Xiaohao> m_SmallUser = new List<Xiaohao>();
        public List<Zhuhao> m_MainList = new List<Zhuhao>();
        public List<Account> m_Accounts = new List<Account>();
        /// <summary>
        /// Empty until an account is selected; otherwise it is "zhanghao" plus an index in
        /// m_Accounts. For example, "zhanghao2" is parsed back to index 2 by the editors below.
        /// </summary>
        public string nowon = "";

        private AccountManage() {

        }

        public static AccountManage getInstance() {
            if (singleInstance == null)
            {
                singleInstance = new AccountManage();
            }
            return singleInstance;
        }

        /// <summary>
        /// Flags and descriptions are stored in this form; "true" becomes "dHJ1ZQ==".
        /// </summary>
        public string Base64Encode(string s) {
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            return Convert.ToBase64String(bytes);
        }

        public string Base64Decode(string s) {
            byte[] bytes = Convert.FromBase64String(s);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Returns false, after refreshing the mirror, when the username is already the mirrored
        /// Zhuhao's; otherwise it returns true.
        /// </summary>
        public bool AddMainUser(JObject data) {
            // With an account already selected, the mirror is first rebuilt from it, so the
            // duplicate check compares against the stored Zhuhao.
            if (this.nowon != "") {
                IwillGetMainUser();
            }

            string account = (string)data["username"];
            string pwd = (string)data["pwd"];
            string remember = (string)data["remember"];
            string automatic = (string)data["automatic"];
            string type = (string)data["type"];

            Zhuhao tmp_zh = new Zhuhao(type, account, pwd, remember, automatic, "", "");
            Account tmp_zhanghao = new Account(tmp_zh, null, null, Base64Encode("true"));
            if (m_MainUser != null && m_MainUser.username == tmp_zh.username) {
                PutUser();
                return false;
            }

            m_MainUser = tmp_zh;

            // An existing entry with the same username is moved to the end of m_MainList.
            for (int i = 0; i < m_MainList.Count; i++) {
                if (m_MainList[i].username == tmp_zh.username) {
                    m_MainList.RemoveAt(i);
                    m_MainList.Add(tmp_zh);
                }
            }

            // Reloading replaces m_Accounts with the file contents and drops unsaved in-memory
            // changes. An empty file leaves the list as it was.
            LoadFile();

            // DeserializeObject yields null for JSON null, so a fresh list is started with the new
            // account.
            if (m_Accounts == null)
            {
                m_Accounts = new List<Account>();
                m_Accounts.Add(tmp_zhanghao);
            }
            else
            {
                bool isNew = true;
                // Only the matching username is marked active. With no match, every stored account
                // becomes inactive and the new one is appended as active.
                foreach (Account a in m_Accounts) {
                    if ((string)data["username"] == a.zhuhao.username) {
                        isNew = false;
                        a.active_of_this_user = Base64Encode("true");
                    } else {
                        a.active_of_this_user = Base64Encode("false");
                    }
                }
                if(isNew)
                    m_Accounts.Add(tmp_zhanghao);

            }

            m_MainList.Add(tmp_zh);

            // Selects by index in the reloaded list; an unknown name keeps the previous selection.
            this.SetNowon(account);

            // Nothing here writes to disk; changes persist only when SaveFile runs.
            PutUser();

            return true;
        }

        /// <summary>
        /// Requires a mirrored Zhuhao. server and url are written onto the mirrored objects
        /// themselves and stay there. The JSON lists the Zhuhao first, then each Xiaohao.
        /// </summary>
        public string GetXiaoHaoList(string server = "" , string url="") {
            List<UserMsg> ret = new List<UserMsg>();
            m_MainUser.service_area = server;
            m_MainUser.url = url;
            ret.Add(m_MainUser);
            foreach (Xiaohao xiaohao in m_SmallUser) {
                xiaohao.service_area = server;
                xiaohao.url = url;
                ret.Add(xiaohao);
            }
            return JsonConvert.SerializeObject(ret);
        }

        /// <summary>
        /// Removes the first match from the mirror and from the selected account. nowon must be
        /// set, because the account index is parsed from it.
        /// </summary>
        public void DelXiao(string username) {
            for (int i = 0; i < m_SmallUser.Count; i++) {
                if (m_SmallUser[i].username == username) {
                    m_SmallUser.RemoveAt(i);
                    break;
                }
            }

            int nowon = int.Parse(this.nowon.Replace("zhanghao" , ""));
            Account tmp_zhanghao = this.m_Accounts[nowon];
            List<Xiaohao> xiaohao = tmp_zhanghao.xiaohao;
            if (xiaohao != null) {
                for (int i = 0; i < xiaohao.Count; i++) {
                    if (xiaohao[i].username == username) {
                        xiaohao.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Both lists are updated because they need not hold the same objects, for example after a
        /// LoadFile call that PutUser has not followed.
        /// </summary>
        public void ChangeXiaoDesc(JObject data) {
            string username = (string)data["username"];
            string discription_ = (string)data["discription_"];

            for (int i = 0; i < m_SmallUser.Count; i++) {
                if (m_SmallUser[i].username == username) {
                    m_SmallUser[i].discription_ = discription_;
                    break;
                }
            }

            int nowon = int.Parse(this.nowon.Replace("zhanghao", ""));
            Account tmp_zhanghao = this.m_Accounts[nowon];
            List<Xiaohao> xiaohao = tmp_zhanghao.xiaohao;
            if (xiaohao != null) {
                for (int i = 0; i < xiaohao.Count; i++) {
                    if (xiaohao[i].username == username) {
                        xiaohao[i].discription_ = discription_;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Requires at least one logged-in user. The first entry pairs the game name with the first
        /// user's token, and then every user follows, so two users give three entries. Every value
        /// except the empty fullname is Base64.
        /// </summary>
        public string GetRunningList() {
            List<JObject> ret = new List<JObject>();

            JObject main = new JObject();
            main.Add("username",Base64Encode(GalnoTia.Utils.GameGlobal.share.gameConfig.gameName));
            main.Add("gameid", Base64Encode(GalnoTia.Utils.GameGlobal.share.gameConfig.gameId));
            main.Add("fullname", "");
            main.Add("token", Base64Encode(GalnoTia.Utils.GameGlobal.share.loginAllUsers[0].token));
            ret.Add(main);

            foreach (LoginUser user in GalnoTia.Utils.GameGlobal.share.loginAllUsers)
            {
                JObject obj = new JObject();
                obj.Add("username", Base64Encode(user.username));
                obj.Add("gameid", Base64Encode(GalnoTia.Utils.GameGlobal.share.gameConfig.gameId));
                obj.Add("fullname", "");
                obj.Add("token", Base64Encode(user.token));
                ret.Add(obj);
            }

            return JsonConvert.SerializeObject(ret);
        }

        /// <summary>
        /// Clears m_MainList through SetNowon() and then rebuilds the mirror from the current
        /// selection.
        /// </summary>
        public void IwillGetMainUser() {
            SetNowon();
            PutUser();
        }

        private Account GetNowonAccount() {
            int nowon = int.Parse(this.nowon.Replace("zhanghao", ""));
            return this.m_Accounts[nowon];
        }

        /// <summary>
        /// Leaves everything unchanged when nothing is selected or the account has no Zhuhao. The
        /// Xiaohao entries are copied one by one, so the mirror holds the same objects in a
        /// separate list.
        /// </summary>
        private void PutUser() {
            if (this.nowon == "")
                return;
            int nowon = int.Parse(this.nowon.Replace("zhanghao", ""));
            Account tmp_zhanghao = this.m_Accounts[nowon];
            Zhuhao main = tmp_zhanghao.zhuhao;
            List<Xiaohao> xiaohao = tmp_zhanghao.xiaohao;

            if (main == null)
                return;
            else
                m_MainUser = main;

            if (xiaohao != null) {
                m_SmallUser.Clear();
                for (int i = 0; i < xiaohao.Count; i++)
                    m_SmallUser.Add(xiaohao[i]);
            }

            PutList();
        }

        private void PutList() {

        }

        /// <summary>
        /// Returns 0 when the decoded type is "fb" or the selected slot is null, 3 when the
        /// username matches the mirrored Zhuhao, 2 when the user already exists and only the
        /// password changes, and 1 when the user is added. type arrives Base64-encoded.
        /// </summary>
        public int AddSmallUser(JObject data) {
            string type = (string)data["type"];
            if (Base64Decode(type) == "fb") {
                return 0;
            }

            string username = (string)data["username"];
            string pwd = (string)data["pwd"];
            string service_area = "";
            string remember = "";
            string automatic = "";
            // New records get the configured default description, Base64-encoded like the other
            // fields.
            string discription_ = Base64Encode(GameGlobal.SmallUserDescription);
            Xiaohao xiaohao = new Xiaohao(type, username, pwd, remember, automatic, service_area, discription_);
            if (username == m_MainUser.username) {
                return 3;
            }

            int nowon = int.Parse(this.nowon.Replace("zhanghao", ""));
            Account tmp_zhanghao = this.m_Accounts[nowon];
            if (tmp_zhanghao == null) {
                return 0;
            }

            // Existence is judged by the mirror. The password then goes to every mirror entry with
            // that name and to the first stored one.
            if (SmallUserExists(xiaohao)) {
                for (int i = 0; i < tmp_zhanghao.xiaohao.Count; i++) {
                    if (username == tmp_zhanghao.xiaohao[i].username) {
                        for (int j = 0; j < this.m_SmallUser.Count; j++) {
                            if (username == this.m_SmallUser[j].username) {
                                this.m_SmallUser[j].pwd = pwd;
                            }
                        }
                        tmp_zhanghao.xiaohao[i].pwd = pwd;
                        break;
                    }
                }
                return 2;
            }
            else {
                tmp_zhanghao.xiaohao.Add(xiaohao);
                this.m_SmallUser.Add(xiaohao);
                return 1;
            }
        }

        /// <summary>
        /// Matches on username alone, whatever the type.
        /// </summary>
        private bool SmallUserExists(Xiaohao xiaohao) {
            for (int i = 0; i < m_SmallUser.Count; i++) {
                if (m_SmallUser[i].username == xiaohao.username) {
                    return true;
                }
            }
            return false;
        }

        public void GetMainList() {

        }

        /// <summary>
        /// Picks the first account whose Zhuhao username matches. With no match, the previous
        /// selection stays, and true is returned if one exists. Every stored account must have a
        /// Zhuhao, since each is dereferenced.
        /// </summary>
        private bool SetNowon(string name) {
            for (int i = 0; i < m_Accounts.Count; i++)
            {
                if (m_Accounts[i].zhuhao.username == name)
                {
                    nowon = "zhanghao" + i.ToString();
                    return true;
                }
            }
            if (nowon != "")
                return true;
            return false;
        }

        /// <summary>
        /// Only clears m_MainList; nowon is left untouched.
        /// </summary>
        private bool SetNowon() {
            m_MainList.Clear();
            return true;
        }

        public int GetSmallUserCount() {
            return this.m_SmallUser.Count;
        }

        /// <summary>
        /// Writes the whole account list as JSON, AES-encrypted with the configured key,
        /// overwriting the cache file.
        /// </summary>
        public void SaveFile()
        {
            string jsonText = JsonConvert.SerializeObject(m_Accounts);

            jsonText = AESHelper.AesEncrypt(jsonText, GalnoTia.Utils.GameGlobal.share.gameConfig.userSecretKey);
            System.IO.File.WriteAllText(fp, jsonText);
        }

        /// <summary>
        /// Creates the folder and an empty file when missing. Only a non-empty file is decrypted
        /// and replaces m_Accounts.
        /// </summary>
        public void LoadFile() {
            if (!File.Exists(fp))
            {
                string folder = System.IO.Path.GetDirectoryName(fp);
                if (!Directory.Exists(folder)) {
                    Directory.CreateDirectory(folder);
                }

                FileStream fileStream = new FileStream(fp, FileMode.Create, FileAccess.ReadWrite);
                fileStream.Close();
            }

            string str = System.IO.File.ReadAllText(fp);
            if (str.Length > 0)
            {
                str = AESHelper.AesDecrypt(str, GalnoTia.Utils.GameGlobal.share.gameConfig.userSecretKey);
                m_Accounts = JsonConvert.DeserializeObject<List<Account>>(str);
            }
        }
    }
}
