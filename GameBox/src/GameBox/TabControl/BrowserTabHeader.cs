using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CefSharp;

namespace GameBox.TabControl
{
    /// <summary>
    /// 标签栏：标签排成一行，选中标签的浏览器显示在 browserPanel 中
    /// </summary>
    public class BrowserTabHeader : FlowLayoutPanel
    {
        /** 放浏览器的容器 */
        public Control browserPanel;

        /// <summary>
        /// Kept in add order. removeTabItem relies on this order to pick the tab to the left of a
        /// removed selected tab.
        /// </summary>
        private List<TabHeader> tabHeaders = new List<TabHeader>();

        private TabHeader selectedTabHeader;

        public BrowserTabHeader()
        {
            // AutoSize with GrowAndShrink and no wrapping keeps all tabs on one row and sizes the
            // strip to fit them.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            WrapContents = false;
            Margin = new Padding(0);
        }

        /// <summary>
        /// 添加并选中标签
        /// </summary>
        public void addTabItem(TabHeader tabHeader)
        {
            tabHeaders.Add(tabHeader);
            Controls.Add(tabHeader);
            if (tabHeader.browser != null)
            {
                tabHeader.browser.Dock = DockStyle.Fill;
                // browserPanel must be set before the first tab that has a browser is added.
                browserPanel.Controls.Add(tabHeader.browser);
            }
            tabHeader.MouseClick += delegate (object sender, MouseEventArgs e)
            {
                selectTabItem(tabHeader);
            };
            // Adding always selects the new tab. A blank tab has no browser, so this hides every
            // other browser.
            selectTabItem(tabHeader);
        }

        /// <summary>
        /// 选中标签，只显示它的浏览器
        /// </summary>
        public void selectTabItem(TabHeader tabHeader)
        {
            // A null tabHeader, after the last tab is removed, leaves every tab unselected and
            // every browser hidden.
            selectedTabHeader = tabHeader;
            foreach (TabHeader item in tabHeaders)
            {
                item.BackColor = item == tabHeader ? Color.FromArgb(50, 50, 50) : Color.FromArgb(37, 37, 37);
                if (item.browser != null) item.browser.Visible = item == tabHeader;
            }
        }

        public TabHeader selectedTabItem()
        {
            return selectedTabHeader;
        }

        /// <summary>
        /// 移除标签并释放它的浏览器；移除选中的标签时选中它左边（或剩下的第一个）标签
        /// </summary>
        public void removeTabItem(TabHeader tabHeader)
        {
            // 同一标签可能被移除两次（如多账户登录后再关闭登录框）
            int index = tabHeaders.IndexOf(tabHeader);
            if (index < 0) return;
            tabHeaders.RemoveAt(index);
            Controls.Remove(tabHeader);
            if (tabHeader.browser != null)
            {
                browserPanel.Controls.Remove(tabHeader.browser);
                tabHeader.browser.Dispose();
            }
            tabHeader.Dispose();
            if (tabHeader == selectedTabHeader)
            {
                // The tab is already out of tabHeaders, so index - 1 is its left neighbour. For
                // example, removing c from [a, b, c, d] selects b.
                selectTabItem(tabHeaders.Count > 0 ? tabHeaders[Math.Max(index - 1, 0)] : null);
            }
        }

        /// <summary>
        /// 重新加载所有标签的浏览器，ignoreCache 为 true 时不用缓存
        /// </summary>
        public void reloadAllBrowsers(bool ignoreCache)
        {
            foreach (TabHeader item in tabHeaders)
            {
                if (item.browser != null) item.browser.Reload(ignoreCache);
            }
        }
    }
}
