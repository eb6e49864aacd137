/*
 * Runs each test against a fresh Form1 inside its own temporary working directory, so the
 * bookmarks.txt and searchHistory.txt that tests seed and read by relative path are cut off from
 * other runs. A test writes any starting files, calls Start, then drives the form only through its
 * buttons with Click or Open. It then checks the file contents, the control tree and the selected
 * tab's web view Source. Click answers any modal dialog from a WinForms timer and returns its
 * text. Dispose restores the working directory and deletes the temporary one.
 */
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Pro_browser_testing.Tests
{
    // Drives Form1 through its own buttons in a temporary working directory, one test at a time.
    public class Form1Tests : IDisposable
    {
        private const string Home = "https://search.brave.com/";
        /// <summary>
        /// Captured before the constructor changes directory, so Dispose can put the process back
        /// where it started.
        /// </summary>
        private readonly string startDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random name under the temp folder, created in the constructor and deleted with
        /// everything in it by Dispose.
        /// </summary>
        private readonly string workDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private Form1 form;
        private string dialogTitle;

        public Form1Tests()
        {
            Directory.CreateDirectory(workDirectory);
            Directory.SetCurrentDirectory(workDirectory);
        }

        public void Dispose()
        {
            // form stays null until Start runs, hence the null-conditional.
            form?.Dispose();
            Directory.SetCurrentDirectory(startDirectory);
            // Runs after restoring the old directory, so the process has left this directory
            // before it is deleted.
            Directory.Delete(workDirectory, true);
        }

        private void Start()
        {
            form = new Form1();
            form.Show();
        }

        /// <summary>
        /// Flattens the tree depth-first: each control comes before its descendants, so nested
        /// controls such as toolbar buttons are found too.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// Single throws unless exactly one match exists, so these lookups also check that there is
        /// one URL box, one bookmark bar and one tab control.
        /// </summary>
        private TextBox UrlBar => All(form).OfType<TextBox>().Single();
        private FlowLayoutPanel BookmarkBar => All(form).OfType<FlowLayoutPanel>().Single();
        /// <summary>
        /// Assumes the web view is the first control on the selected tab.
        /// </summary>
        private WebView2 CurrentWebView => (WebView2)All(form).OfType<TabControl>().Single().SelectedTab.Controls[0];
        private static string[] Lines(string path) => File.ReadAllLines(path);

        // Presses the button with this text; a dialog that opens meanwhile is answered with the
        // answer button, and its message is returned (null when none opened).
        private string Click(string button, string answer = "OK")
        {
            string message = null;
            dialogTitle = null;
            // A WinForms timer ticks on the UI thread, and a modal dialog's own message loop keeps
            // pumping those ticks while PerformClick below is blocked inside it.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Any open form other than the main window counts as the dialog.
                    var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (dialog == null) return;
                    // Stopped before answering so a later tick cannot act on the dialog again.
                    timer.Stop();
                    dialogTitle = dialog.Text;
                    // Reads a non-public msgbox_text field by reflection; if the dialog type has
                    // no such field, the result is null.
                    message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string;
                    All(dialog).OfType<Button>().First(b => b.Text == answer).PerformClick();
                };
                timer.Start();
                // If no dialog opens, this returns straight away and message stays null.
                All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            }
            return message;
        }

        private string Open(string address)
        {
            UrlBar.Text = address;
            // Returns null when the address is accepted, otherwise the error message.
            return Click("Open");
        }

        [Fact]
        public void StartShowsTheBarsAndHomePageAndLoadsTheSavedFiles()
        {
            File.WriteAllLines("bookmarks.txt", new[] { "https://a.example/", "https://b.example/" });
            File.WriteAllLines("searchHistory.txt", new[] { "https://h1.example/", "https://h2.example/" });
            Start();

            Assert.Equal("Pro browser testing", form.Text);
            Assert.Equal(Home, UrlBar.Text);
            Assert.Equal(Home, CurrentWebView.Source.ToString());
            var tabs = All(form).OfType<TabControl>().Single();
            Assert.Equal(new[] { "New Tab" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            Assert.Equal(new[] { "https://a.example/", "https://b.example/" }, BookmarkBar.Controls.Cast<Control>().Select(c => c.Text));
            // History lines come back joined by a single newline.
            Assert.Equal("https://h1.example/\nhttps://h2.example/", Click("View History"));

            // The URL box's parent is the toolbar panel, which must sit at the top above the
            // bookmark bar, with the tabs filling the rest down to the bottom.
            var panel = UrlBar.Parent;
            Assert.Equal(0, panel.Top);
            Assert.True(panel.Bottom <= BookmarkBar.Top && BookmarkBar.Bottom <= tabs.Top);
            Assert.Equal(form.ClientSize.Height, tabs.Bottom);
            var toolbar = panel.Controls.OfType<Button>().ToList();
            Assert.Equal(6, toolbar.Count);
            Assert.All(toolbar, b => Assert.True(b.Visible && b.Right <= form.ClientSize.Width, b.Text));
        }

        [Fact]
        public void OpenGoesToValidAddressesAndRecordsThem()
        {
            Start();
            // Accepted addresses raise no dialog.
            Assert.Null(Open("https://one.example/"));
            Assert.Null(Open("http://two.example/"));
            Assert.Equal("http://two.example/", CurrentWebView.Source.ToString());
            Assert.Equal(new[] { "https://one.example/", "http://two.example/" }, Lines("searchHistory.txt"));

            // Covers a missing scheme, an empty box, and a scheme with no host.
            foreach (var invalid in new[] { "three.example", "", "http://" })
            {
                Assert.Equal("Invalid URL. Please ensure it starts with http:// or https://", Open(invalid));
            }
            // A rejected address neither navigates nor adds to history.
            Assert.Equal("http://two.example/", CurrentWebView.Source.ToString());
            Assert.Equal(2, Lines("searchHistory.txt").Length);
        }

        [Fact]
        public void AddBookmarkSavesEachPageOnce()
        {
            Start();
            // The form starts on the home page, so the first bookmark is Home.
            Assert.Equal("Bookmark added!", Click("Add Bookmark"));
            Open("https://one.example/");
            Assert.Equal("Bookmark added!", Click("Add Bookmark"));
            // A second add of the same page changes neither the file nor the bar.
            Assert.Equal("This page is already bookmarked.", Click("Add Bookmark"));

            var expected = new[] { Home, "https://one.example/" };
            Assert.Equal(expected, Lines("bookmarks.txt"));
            Assert.Equal(expected, BookmarkBar.Controls.Cast<Control>().Select(c => c.Text));
        }

        [Fact]
        public void BookmarkButtonOpensItsAddress()
        {
            File.WriteAllLines("bookmarks.txt", new[] { "https://a.example/", "https://b.example/" });
            Start();
            // Bookmark buttons are labelled with their address; clicking b and then a records both
            // in click order.
            Assert.Null(Click("https://b.example/"));
            Assert.Null(Click("https://a.example/"));

            Assert.Equal("https://a.example/", UrlBar.Text);
            Assert.Equal("https://a.example/", CurrentWebView.Source.ToString());
            Assert.Equal(new[] { "https://b.example/", "https://a.example/" }, Lines("searchHistory.txt"));
        }

        [Fact]
        public void SupportOpensTheSupportPageWithoutHistory()
        {
            Start();
            Open("https://one.example/");
            Assert.Null(Click("Support"));

            Assert.Equal("https://support.example/techsupport", CurrentWebView.Source.ToString());
            // Only the earlier Open is recorded; the support page is not.
            Assert.Equal(new[] { "https://one.example/" }, Lines("searchHistory.txt"));
        }

        [Fact]
        public void ClearDataEmptiesBookmarksAndHistory()
        {
            File.WriteAllLines("bookmarks.txt", new[] { "https://a.example/", "https://b.example/" });
            File.WriteAllLines("searchHistory.txt", new[] { "https://h1.example/", "https://h2.example/" });
            Start();
            Assert.Equal("All data cleared!", Click("Clear Data"));

            // The files still exist but are empty.
            Assert.Empty(File.ReadAllText("bookmarks.txt"));
            Assert.Empty(File.ReadAllText("searchHistory.txt"));
            Assert.Empty(BookmarkBar.Controls);
            // Recording starts again from the emptied history.
            Open("https://one.example/");
            Assert.Equal(new[] { "https://one.example/" }, Lines("searchHistory.txt"));
        }

        [Fact]
        public void ChangeColorsPaintsTheWindowOnOkOnly()
        {
            Start();
            Func<Color[]> colors = () => new[] { form.BackColor, UrlBar.Parent.BackColor, BookmarkBar.BackColor };
            var before = colors();
            // Cancel must leave all three colors as they were.
            Click("Change Colors", "Cancel");
            Assert.Equal(before, colors());

            // The dialog opens on black, so OK chooses black.
            Click("Change Colors", "OK");
            Assert.All(colors(), c => Assert.Equal(Color.Black.ToArgb(), c.ToArgb()));
        }

        [Fact]
        public void ViewHistoryListsOpenedAddresses()
        {
            Start();
            Assert.Equal("No search history available.", Click("View History"));
            // Click records the dialog title along with its message.
            Assert.Equal("Search History", dialogTitle);

            Open("https://one.example/");
            Open("https://two.example/");
            Assert.Equal("https://one.example/\nhttps://two.example/", Click("View History"));
        }
    }
}
