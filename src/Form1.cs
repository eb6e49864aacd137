/*
 * Builds a single-window web browser on WebView2: a top panel holds a URL box and action buttons,
 * a bookmark bar sits below it, and a tab control fills the rest with one tab hosting the web
 * view. Button clicks find the web view through the selected tab and set its Source, and the
 * view's NavigationStarting event writes each new address back into the URL box. Bookmarks and
 * typed URLs are kept in two string lists that are loaded from text files at startup and rewritten
 * in full after every change. The bookmark bar is rebuilt from its list, so RenderBookmarks must
 * follow any change to that list.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Pro_browser_testing
{
    public class Form1 : Form
    {
        private IContainer components;
        /// <summary>
        /// InitializeBrowser replaces this instance with the one it adds to the form, and every
        /// later method reads the replaced one.
        /// </summary>
        private TextBox urlBar = new TextBox();
        private TabControl tabControl = new TabControl();
        private FlowLayoutPanel bookmarkBar = new FlowLayoutPanel();
        /// <summary>
        /// Holds URLs in the order they were opened through NavigateToUrlInCurrentTab, duplicates
        /// included.
        /// </summary>
        private List<string> searchHistory = new List<string>();
        private List<string> bookmarks = new List<string>();

        /// <summary>
        /// Both file paths are relative, so they resolve against the process's current working
        /// directory, not the executable's folder.
        /// </summary>
        private readonly string searchHistoryFilePath = "searchHistory.txt";
        private readonly string bookmarksFilePath = "bookmarks.txt";
        private readonly string defaultHomePage = "https://search.brave.com";

        public Form1()
        {
            // InitializeComponent must run first: it creates the components container and sets the
            // size, and InitializeBrowser then overwrites the "Form1" title it sets.
            InitializeComponent();
            InitializeBrowser();
        }

        private void InitializeBrowser()
        {
            this.Text = "Pro browser testing";

            // Set up URL Bar and buttons panel
            var panel = new Panel() { Dock = DockStyle.Top, Height = 50, BackColor = Color.LightGray };
            Controls.Add(panel);

            urlBar = new TextBox() { Left = 10, Width = 400, Top = 10, Height = 25 };
            panel.Controls.Add(urlBar);

            var navigateButton = new Button() { Text = "Open", Left = 420, Top = 10, Width = 50, Height = 25 };
            navigateButton.Click += (s, e) => NavigateToUrlInCurrentTab();
            panel.Controls.Add(navigateButton);

            var bookmarkButton = new Button() { Text = "Add Bookmark", Left = 480, Top = 10, Width = 100, Height = 25 };
            bookmarkButton.Click += (s, e) => AddBookmark();
            panel.Controls.Add(bookmarkButton);

            var supportButton = new Button() { Text = "Support", Left = 590, Top = 10, Width = 100, Height = 25 };
            supportButton.Click += (s, e) => OpenSupportPage();
            panel.Controls.Add(supportButton);

            var clearDataButton = new Button() { Text = "Clear Data", Left = 700, Top = 10, Width = 100, Height = 25 };
            clearDataButton.Click += (s, e) => ClearData();
            panel.Controls.Add(clearDataButton);

            var colorButton = new Button() { Text = "Change Colors", Left = 810, Top = 10, Width = 120, Height = 25 };
            colorButton.Click += (s, e) => ChangeBrowserColors();
            panel.Controls.Add(colorButton);

            var historyButton = new Button() { Text = "View History", Left = 940, Top = 10, Width = 120, Height = 25 };
            historyButton.Click += (s, e) => ViewSearchHistory();
            panel.Controls.Add(historyButton);

            // Set up Bookmark Bar
            bookmarkBar = new FlowLayoutPanel()
            {
                Dock = DockStyle.Top,
                Height = 30,
                BackColor = Color.LightBlue,
                AutoScroll = true
            };
            Controls.Add(bookmarkBar);

            // Set up Tab Control
            tabControl = new TabControl() { Dock = DockStyle.Fill };
            Controls.Add(tabControl);
            // Docking lays out the last child first: the panel goes on top, the bookmark bar under
            // it, and the tabs fill what is left.
            tabControl.BringToFront();
            panel.SendToBack();
            AddNewTab();

            // Loading comes after the bookmark bar exists, because RenderBookmarks adds buttons to
            // it.
            LoadBookmarks();
            RenderBookmarks();
            LoadSearchHistory();
        }

        // Add a new tab with a WebView2 control
        private void AddNewTab()
        {
            var tabPage = new TabPage("New Tab");
            var webView = new WebView2
            {
                Dock = DockStyle.Fill
            };
            // Fires for every navigation this view starts, including link clicks, redirects and
            // bookmark or support buttons, so the URL box follows the page rather than what was
            // typed.
            webView.NavigationStarting += (s, e) => UpdateUrlBar(e.Uri.ToString());
            tabPage.Controls.Add(webView);
            tabControl.TabPages.Add(tabPage);
            tabControl.SelectedTab = tabPage;
            // InitializeWebView2 is async void, so AddNewTab returns before the home page loads,
            // and any failure appears only as its message box.
            InitializeWebView2(webView, defaultHomePage);
        }

        // Initialize WebView2 and navigate to the specified URL
        private async void InitializeWebView2(WebView2 webView, string url)
        {
            try
            {
                // Source is set only after this await completes, so the first navigation happens
                // once the core runtime exists; passing null uses the default environment.
                await webView.EnsureCoreWebView2Async(null);
                webView.Source = new Uri(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"WebView2 failed to initialize.\nError: {ex.Message}");
            }
        }

        // Get the currently active WebView2 control
        private WebView2 GetCurrentWebView()
        {
            // If no tab is selected, the null-conditional gives null, and null > 0 is false, so
            // the method returns null instead of throwing; it also returns null when the first
            // child is not a WebView2.
            if (tabControl.SelectedTab?.Controls.Count > 0)
            {
                return tabControl.SelectedTab.Controls[0] as WebView2;
            }
            return null;
        }

        // Navigate to the URL entered in the URL bar
        private void NavigateToUrlInCurrentTab()
        {
            var url = urlBar.Text;
            if (string.IsNullOrEmpty(url) || (!url.StartsWith("http://") && !url.StartsWith("https://")) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                MessageBox.Show("Invalid URL. Please ensure it starts with http:// or https://");
                return;
            }

            var webView = GetCurrentWebView();
            if (webView != null)
            {
                webView.Source = uri;
                if (!string.IsNullOrWhiteSpace(url))
                {
                    // Only URLs that passed validation and reached a web view are recorded, and
                    // the whole history file is rewritten on each addition.
                    searchHistory.Add(url);
                    SaveSearchHistory();
                }
            }
        }

        // Add the current page to bookmarks
        private void AddBookmark()
        {
            var webView = GetCurrentWebView();
            if (webView != null && webView.Source != null)
            {
                // The address comes from the web view, not the URL box, so it is the loaded page
                // in its normalized form.
                string currentUrl = webView.Source.ToString();

                // List.Contains compares exact strings, so two spellings of the same address count
                // as different bookmarks.
                if (!bookmarks.Contains(currentUrl))
                {
                    bookmarks.Add(currentUrl);
                    SaveBookmarks();
                    RenderBookmarks();
                    MessageBox.Show("Bookmark added!");
                }
                else
                {
                    MessageBox.Show("This page is already bookmarked.");
                }
            }
        }

        // Render the list of bookmarks as buttons
        private void RenderBookmarks()
        {
            // Rebuilding from scratch keeps the bar in step with the list after additions, loads
            // and clears alike.
            bookmarkBar.Controls.Clear();
            foreach (var bookmark in bookmarks)
            {
                var btn = new Button()
                {
                    Text = bookmark,
                    AutoSize = true,
                    BackColor = Color.LightGray
                };
                btn.Click += (s, e) =>
                {
                    // Each foreach iteration has its own bookmark variable, so every button's
                    // handler navigates to its own URL.
                    urlBar.Text = bookmark;
                    // Going through the normal navigation path means bookmark URLs are validated
                    // again and also appended to the search history.
                    NavigateToUrlInCurrentTab();
                };
                bookmarkBar.Controls.Add(btn);
            }
        }

        // Load bookmarks from file
        private void LoadBookmarks()
        {
            if (File.Exists(bookmarksFilePath))
            {
                // Replaces the list wholesale, one bookmark per line; a missing file leaves the
                // empty list from the field initializer.
                bookmarks = File.ReadAllLines(bookmarksFilePath).ToList();
            }
        }

        private void SaveBookmarks()
        {
            // Overwrites the file with the current list, so an empty list leaves an empty file.
            File.WriteAllLines(bookmarksFilePath, bookmarks);
        }

        private void SaveSearchHistory()
        {
            File.WriteAllLines(searchHistoryFilePath, searchHistory);
        }

        private void LoadSearchHistory()
        {
            if (File.Exists(searchHistoryFilePath))
            {
                // A missing file leaves the history empty, which ViewSearchHistory reports with
                // its placeholder text.
                searchHistory = File.ReadAllLines(searchHistoryFilePath).ToList();
            }
        }

        private void ViewSearchHistory()
        {
            // An empty list joins to an empty string, which selects the "No search history
            // available." message.
            string historyText = string.Join("\n", searchHistory);
            MessageBox.Show(string.IsNullOrEmpty(historyText) ? "No search history available." : historyText, "Search History");
        }

        // Update the URL bar whenever the navigation starts
        private void UpdateUrlBar(string currentUrl)
        {
            urlBar.Text = currentUrl;
        }

        // Clear bookmarks and search history
        private void ClearData()
        {
            // Clear bookmarks
            bookmarks.Clear();
            // Saving and re-rendering right after the clear keep the file and the bar matching the
            // now-empty list.
            SaveBookmarks();
            RenderBookmarks();

            // Clear search history
            searchHistory.Clear();
            // Only the history list and its file are cleared; the web view's own browsing data is
            // not touched.
            SaveSearchHistory();

            MessageBox.Show("All data cleared!");
        }

        // Change colors of the browser
        private void ChangeBrowserColors()
        {
            var colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                // The form's background changes only when the dialog is confirmed with OK; Cancel
                // leaves every color as it was.
                this.BackColor = colorDialog.Color;
                // Change colors of controls
                foreach (Control control in this.Controls)
                {
                    // This loop covers only the form's direct children (the top panel, bookmark
                    // bar and tab control), not the buttons and text box nested inside them.
                    control.BackColor = colorDialog.Color;
                }
            }
        }

        // Open a support page
        private void OpenSupportPage()
        {
            var webView = GetCurrentWebView();
            if (webView != null)
            {
                // Like the other navigation paths, this replaces the current tab's page and fires
                // NavigationStarting, so the URL box updates.
                webView.Source = new Uri("https://support.example/techsupport");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The container is created in InitializeComponent; disposing it happens only on an
            // explicit Dispose call, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Sets the initial client area to 1070 by 450 pixels, the width the hard-coded button
        /// positions in InitializeBrowser roughly fill.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1070, 450);
            Text = "Form1";
        }
        #endregion
    }
}
