using System;
using System.IO;
using System.Windows;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Windows.Resources;
using GalnoTia.utlis.entities;
using CefSharp.WinForms;
using GalnoTia.Utils;
using GameBox;
using GameBox.From;
using GameBox.UI.Main.From;
using GameBox.Utils;
namespace GalnoTia.Utils
{
  /// <summary>
  /// Process-wide singleton built on the first read of share. Building it starts the keyboard hook
  /// and then reads gameConfig.
  /// </summary>
  internal class GameGlobal
  {
    public static string PRE_NARUTO_GAME_ID = "naruto";
    public static string PRE_LEGEND_GAME_ID = "lo";
    /// <summary>
    /// Read only once, when share is first built, so changing it later does not reload gameConfig.
    /// currentNaruto and currentLegend still compare it live.
    /// </summary>
    public static string CURRENT_PRE_GAME_ID = PRE_NARUTO_GAME_ID;
    public static string SmallUserDescription = "";
    public static int SmallUserOpenCount = 0;
    public static int SmallUserAlreadyOpenCount = 0;
    public GameConfig gameConfig;
    private Dictionary<string, string> languages;
    public GalnoTia.utlis.entities.LocalStorage LocalStorage;

    public static GameGlobal share
    {
      get
      {
        return GameGlobal.lazy.Value;
      }
    }

    private List<object> visibleWindows = new List<object>();
    private GameGlobal()
    {
      // keyboardHook is created by a field initializer, so it exists before this body runs.
      keyboardHook.KeyDownEvent += new KeyEventHandler(hook_KeyDown);
      keyboardHook.Start();
    }

    private void hook_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.F9)
      {
        bossKeyEvent();
      }
    }

    /// <summary>
    /// Toggles every registered window. Visible ones are hidden together with their owned windows,
    /// and hidden ones are shown again.
    /// </summary>
    public void bossKeyEvent()
    {
      // Iterates a copy because ShowDialog below blocks, and windows that close meanwhile remove
      // themselves from visibleWindows.
      foreach (object window in visibleWindows.ToArray())
      {
        // a window closed while a dialog above was shown is left out
        if (!visibleWindows.Contains(window)) continue;
        if (window is Window)
        {
          Window _window = window as Window;
          if (_window.Visibility == Visibility.Visible)
          {
            foreach (Window item in _window.OwnedWindows)
            {
              item.Visibility = Visibility.Hidden;
            }
            _window.Visibility = Visibility.Hidden;
          }
          else
          {
            _window.Show();
            _window.Activate();
            foreach (Window ownedWindow in _window.OwnedWindows)
            {
              if (ownedWindow.Visibility == Visibility.Hidden)
              {
                // ShowDialog blocks until the dialog closes, so the remaining windows are restored
                // only afterwards.
                ownedWindow.ShowDialog();
              }
            }
          }
        }
        else if (window is System.Windows.Forms.Form)
        {
          System.Windows.Forms.Form _form = window as System.Windows.Forms.Form;
          if (_form.Visible)
          {
            foreach (System.Windows.Forms.Form item in _form.OwnedForms)
            {
              item.Visible = false;
            }
            _form.Visible = false;
          }
          else
          {
            _form.Show();
            _form.Activate();
            foreach (System.Windows.Forms.Form ownedForm in _form.OwnedForms)
            {
              if (!ownedForm.Visible)
              {
                // Any failure reopening one dialog is swallowed so the rest of the list is still
                // processed.
                try
                {
                  ownedForm.ShowDialog();
                }
                catch
                {
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only a WPF Window or a WinForms Form is removed again on close. Any other object stays in
    /// the list and bossKeyEvent skips it.
    /// </summary>
    public void addVisibleWindow(object window)
    {
      visibleWindows.Add(window);
      if (window is Window)
      {
        (window as Window).Closed += new EventHandler(bossKeyWindowClose);
      }
      else if (window is System.Windows.Forms.Form)
      {
        (window as System.Windows.Forms.Form).FormClosed += new FormClosedEventHandler(bossKeyWindowClose);
      }
    }

    private void bossKeyWindowClose(object sender, EventArgs e)
    {
      visibleWindows.Remove(sender);
    }

    /// <summary>
    /// The table is built on the first call from Resource/Language/&lt;language&gt;.xaml and then
    /// reused, so a later language change has no effect. Only direct children of the root that
    /// carry x:Key are read, using their InnerText. A duplicate key throws from Add, and an unknown
    /// key throws KeyNotFoundException.
    /// </summary>
    public static string localized(string key)
    {
      if (share.languages == null)
      {
        string _language = share.gameConfig.language;
        Uri _uri = new Uri(GameResource.resourceRoot() + "Resource/Language/" + _language + ".xaml", UriKind.Relative);
        XmlDocument doc = new XmlDocument();
        StreamResourceInfo info = System.Windows.Application.GetResourceStream(_uri);
        string xml;
        using (Stream stream = info.Stream)
        using (StreamReader reader = new StreamReader(stream))
        {
          xml = reader.ReadToEnd();
        }
        doc.LoadXml(xml);
        XmlNode node = doc.ChildNodes[0];
        XmlNodeList childNodes = node.ChildNodes;
        Dictionary<string, string> languages = new Dictionary<string, string>();
        foreach (XmlNode childNode in childNodes)
        {
          foreach (XmlAttribute attribute in childNode.Attributes)
          {
            if (attribute.Name == "x:Key")
            {
              string _key = attribute.Value.ToString();
              string _value = childNode.InnerText;
              languages.Add(_key, _value);
              break;
            }
          }
        }
        share.languages = languages;
      }
      return share.languages[key];
    }

    public static bool isArabic()
    {
      return share.gameConfig.language == "ar";
    }

    public static bool playUrlIdentify(string url)
    {
      // For language "en" this matches officialHost() + "/en/serverlist/" or officialHost() +
      // "/serverlist/" appearing anywhere in url.
      string _cn_bootstrap_url = share.gameConfig.officialHost() + "/" + share.gameConfig.language + "/serverlist/";
      string _normal_bootstrap_url = share.gameConfig.officialHost() + "/serverlist/";
      if (url.Contains(_cn_bootstrap_url) || url.Contains(_normal_bootstrap_url))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    public static bool currentNaruto()
    {
      return CURRENT_PRE_GAME_ID == PRE_NARUTO_GAME_ID;
    }

    public static bool currentLegend()
    {
      return CURRENT_PRE_GAME_ID == PRE_LEGEND_GAME_ID;
    }

    /// <summary>
    /// gameConfig is assigned after the constructor returns, so the constructor must not use it.
    /// </summary>
    private static readonly Lazy<GameGlobal> lazy = new Lazy<GameGlobal>(() =>
    {
      var share = new GameGlobal();
      share.gameConfig = GameConfig.readConfig(CURRENT_PRE_GAME_ID);
      return share;
    });
    public bool checkingClientUpdate = false;
    public UpdateDialogWindow updateDialogWindow = null;
    public UpgradeForm upgradeForm = null;
    public List<GalnoTia.utlis.entities.LoginUser> loginUsers = new List<GalnoTia.utlis.entities.LoginUser>();
    public List<GalnoTia.utlis.entities.LoginUser> loginAllUsers = new List<GalnoTia.utlis.entities.LoginUser>();
    public List<ChromiumWebBrowser> browsers = new List<ChromiumWebBrowser>();
    public GamePlayForm gamePlayForm = null;
    private KeyboardHook keyboardHook = new KeyboardHook();
    public bool audioMuted = false;
  }
}
