using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;
namespace GalnoTia.utlis.entities
{
  internal class LocalStorage
  {
    public string action;
    public string type;
    public string key;
    public string value;
    public string callback;

    /// <summary>
    /// action, type and key must be present Base64 strings; a missing one throws on decode. value
    /// may be absent and then stays null. callback is kept as given.
    /// </summary>
    public LocalStorage(JObject data)
    {
      action = System.Text.Encoding.Default.GetString(Convert.FromBase64String((string)data["action"]));
      type = System.Text.Encoding.Default.GetString(Convert.FromBase64String((string)data["type"]));
      key = System.Text.Encoding.Default.GetString(Convert.FromBase64String((string)data["key"]));
      value = (string)data["value"];
      if (value != null)
      {
        value = System.Text.Encoding.Default.GetString(Convert.FromBase64String(value));
      }
      callback = (string)data["callback"];
    }
  }
}
