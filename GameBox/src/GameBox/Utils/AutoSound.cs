/*
 * Changes the system volume by injecting the media volume keys. Each public method sends one
 * key-down and one key-up event for its virtual key, flagged as an extended key, with the scan
 * code looked up through MapVirtualKey.
 */
using System.Runtime.InteropServices;

namespace GameBox.Utils
{
    /// <summary>
    /// 音量键，用来通过键盘调整声音
    /// </summary>
    class AutoSound
    {
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

        [DllImport("user32.dll")]
        static extern byte MapVirtualKey(uint uCode, uint uMapType);
        private const byte VK_VOLUME_MUTE = 0xAD;
        /// <summary>
        /// 降低音量
        /// </summary>
        private const byte VK_VOLUME_DOWN = 0xAE;
        /// <summary>
        /// 提高音量
        /// </summary>
        private const byte VK_VOLUME_UP = 0xAF;
        /// <summary>
        /// The flags combine by OR, so a release sends both bits, 0x0003.
        /// </summary>
        private const uint KEYEVENTF_EXTENDEDKEY = 0x0001;
        //释放按键
        private const uint KEYEVENTF_KEYUP = 0x0002;
        /// <summary>
        /// 提高音量
        /// </summary>
        public static void VolumeUp()
        {
            // Both events are needed, because a key-down without its key-up leaves the key seen as
            // held. Map type 0 turns the virtual key into its scan code.
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 降低音量
        /// </summary>
        public static void VolumeDown()
        {
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 静音
        /// </summary>
        public static void Mute()
        {
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
    }
}
