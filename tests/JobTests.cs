/*
 * xUnit facts that each walk one user job through the main window, Form1, and check what the user
 * would see: list contents, selection, menu item states, messages, sounds and stored files. Every
 * body runs inside Ui.Run. Most start from Ui.Fresh and end with Ui.Stop. A test that checks
 * persistence stops the form and calls Ui.Start, then asserts on what is read back from the SList,
 * PList and settings files under Ui.Dir. In a two-item list the rows sit at y 6 and y 18; x 6
 * falls in the tick zone at a row's left edge, while x 50 selects the row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ShopAtHand.Tests
{
    /// <summary>One test for each job in shared/JOBS.md, through the main window.</summary>
    public class JobTests
    {
        /// <summary>
        /// Shorthand for the menu items the assertions name, such as menuItem3 or MiAutoSort.
        /// </summary>
        static MenuItem Item(Form1 form, string name)
        {
            return Ui.Get<MenuItem>(form, name);
        }

        /// <summary>
        /// Held below the last row, the menu's actions on an item are disabled; held on the row
        /// at y, they are enabled.
        /// </summary>
        static void HoldOpensTheMenu(Form1 form, ShopList list, string menu, int y, params string[] needSelection)
        {
            // y 100 lies below both rows of the two-item lists the callers build, so nothing is
            // selected when the first check runs.
            Assert.True(Ui.Hold(form, list, menu, 50, 100));
            Assert.All(needSelection, name => Assert.False(Item(form, name).Enabled));
            // The second hold leaves that row selected, and the callers go on to click the enabled
            // actions against it.
            Assert.True(Ui.Hold(form, list, menu, 50, y));
            Assert.All(needSelection, name => Assert.True(Item(form, name).Enabled));
        }

        [Fact]
        public void StartOpensTheMainWindowInDemoMode()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                string seen = null;
                Ui.WhenShown<Form1>(form =>
                {
                    // A snapshot of the visible controls as Type:Text, sorted ordinally so the
                    // check does not depend on control order, followed by the top menu captions
                    // and whether both lists are enabled.
                    seen = string.Join(",", form.Controls.Cast<Control>().Where(c => c.Visible)
                            .Select(c => c.GetType().Name + ":" + c.Text).OrderBy(t => t, StringComparer.Ordinal))
                        + ";" + string.Join(",", form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text))
                        + ";" + form.mL1.Enabled + "," + form.mL2.Enabled;
                    form.Controls.Remove(Game.gwin);
                    form.Close();
                });
                // Main is invoked by name, and the assertions below run once it returns, after the
                // handler above has closed the window.
                Ui.Call(typeof(Form1), "Main");
                // Exactly one message must be shown at start, the demo count, which may read
                // either 14 or 15 days.
                Assert.Matches(@"^Demo, 1[45] Days Left$", Ui.Messages.Single());
                Assert.Equal("Button:Add,Button:Add,Button:Clear List,Button:Clear List,Label:Reminder List,"
                    + "Label:Shopping List,PPCForm:,ShopList:,ShopList:,TextBox:;File,Settings,Help;True,True", seen);
                // Starting in demo mode leaves the trial file behind for later starts to read.
                Assert.True(File.Exists(Ui.TrialFile));
            });
        }

        [Fact]
        public void AddToTheShoppingList()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // Each entry ending in a carriage return is added the way Enter would add it; the
                // third entry is added with the Add button instead.
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread and butter\r");
                Ui.Type(form, "eggs");
                Ui.Click(form, "AddShop");
                // The second Add click finds the entry box empty, and the captured native output
                // must show the bad sound being played from Ui.Dir.
                string sounds = Ui.NativeOutput(() => Ui.Click(form, "AddShop"));
                // Entries are title-cased and kept in alphabetical order, not in the order they
                // were typed.
                Assert.Equal(new[] { "Bread And Butter", "Eggs", "Milk" }, Ui.Items(form.mL1));
                Assert.Contains("PlaySound: " + Ui.Dir + "bad", sounds);
                Assert.Empty(Ui.Items(form.mL2));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void AddToTheReminderList()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "call mom");
                Ui.Click(form, "AddReminder");
                Assert.Equal(new[] { "Call Mom" }, Ui.Items(form.mL2));
                Assert.Empty(Ui.Items(form.mL1));
                // Adding an item clears the entry box.
                Assert.Equal("", Ui.Get<TextBox>(form, "NewText").Text);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ListsAreKeptToTheNextStart()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // "é" takes two bytes in the file and its record still ends where the next begins.
                Ui.Type(form, "café\r");
                Ui.Type(form, "milk\r");
                Ui.Type(form, "call mom");
                Ui.Click(form, "AddReminder");
                Ui.Stop(form);
                // The shopping list is stored in SList and the reminders in PList, and the restart
                // must read the same items back.
                Assert.True(File.Exists(Ui.Dir + "SList") && File.Exists(Ui.Dir + "PList"));
                form = Ui.Start();
                // The two-byte character comes back intact, and title-casing leaves it unchanged.
                Assert.Equal(new[] { "Café", "Milk" }, Ui.Items(form.mL1));
                Assert.Equal(new[] { "Call Mom" }, Ui.Items(form.mL2));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void TickAndUntickAreSavedAndSortedLast()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread\r");
                // x 50 on the second row selects Milk. Later, x 6 on the first row ticks Bread,
                // which moves below Milk while the selection stays on Milk.
                Ui.Tap(form.mL1, 50, 18);
                // Saved in sorted order, each item keeps its new place in the file.
                form.mL1.Save();
                Ui.Tap(form.mL1, 6, 6);
                Assert.Equal(new[] { "Milk", "Bread" }, Ui.Items(form.mL1));
                Assert.Equal("Milk", form.mL1.SelectedRecordItem);
                Ui.Stop(form);
                form = Ui.Start();
                Assert.Equal(new[] { "Milk", "Bread" }, Ui.Items(form.mL1));
                // After the restart the tick is read back, so the second item, Bread, has Status
                // 1; unticking it at y 18 restores alphabetical order with Status 0 at the top.
                Assert.Equal(1, form.mL1.sItems[1].Status);
                Ui.Tap(form.mL1, 6, 18);
                Assert.Equal(new[] { "Bread", "Milk" }, Ui.Items(form.mL1));
                Assert.Equal(0, form.mL1.sItems[0].Status);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void TapSelectsAnItemAndBelowTheRowsClears()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread\r");
                Ui.Tap(form.mL1, 50, 18);
                Assert.Equal("Milk", form.mL1.SelectedRecordItem);
                // The selected row is painted blue, and (100, 14) lies within the second row.
                Assert.Equal(Color.Blue.ToArgb(), Ui.Get<Bitmap>(form.mL1, "bm").GetPixel(100, 14).ToArgb());
                // Tapping below the last row clears the selection, leaving SelectedRecord at -1.
                Ui.Tap(form.mL1, 50, 100);
                Assert.Equal(-1, form.mL1.SelectedRecord);
                Assert.Equal("", form.mL1.SelectedRecordItem);
                // Naming an item that is not in the list changes neither the order nor the
                // selection, and the row goes back to the background colour.
                form.mL1.SelectedRecordItem = "Eggs";
                Assert.Equal(new[] { "Bread", "Milk" }, Ui.Items(form.mL1));
                Assert.All(form.mL1.sItems.Take(2), i => Assert.Equal(0, i.Selected));
                Assert.Equal(form.mL1.BackColor.ToArgb(), Ui.Get<Bitmap>(form.mL1, "bm").GetPixel(100, 14).ToArgb());
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ScrollByArrowPageAndThumb()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                Ui.WriteList("SList", 20);
                Form1 form = Ui.Start();
                ShopList list = form.mL1;
                // x lies in the scroll column, 6 pixels in from the right edge.
                int x = list.Width - 6;
                // Before any scrolling the scroll column must be white at y 60.
                Assert.Equal(Color.White.ToArgb(), Ui.Get<Bitmap>(list, "bm").GetPixel(x, 60).ToArgb());
                // Near the bottom is the down arrow, which moves one row. Below the thumb, y 100
                // pages by 5 rows to reach 6, and above it y 50 pages back to 1.
                Ui.Press(list, x, list.Height - 6);
                Assert.Equal(1, Ui.Get<int>(list, "OffSet"));
                Ui.Press(list, x, 100);
                Assert.Equal(6, Ui.Get<int>(list, "OffSet"));
                Ui.Press(list, x, 50);
                Assert.Equal(1, Ui.Get<int>(list, "OffSet"));
                // The thumb starts at 30; 36 pixels are two rows of 17.6.
                Ui.Mouse(list, "Down", x, 35);
                Ui.Mouse(list, "Move", x, 71);
                Ui.Mouse(list, "Up", x, 71);
                // Dragging the thumb down 36 pixels moves two rows, 1 + 2 = 3; the top arrow at y
                // 5 then steps back to 2.
                Assert.Equal(3, Ui.Get<int>(list, "OffSet"));
                Ui.Press(list, x, 5);
                Assert.Equal(2, Ui.Get<int>(list, "OffSet"));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ShoppingListMenu()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread\r");
                HoldOpensTheMenu(form, form.mL1, "ShopMenu", 18, "menuItem3", "menuItem4", "menuItem6", "menuItem7");

                // With the entry box empty, menuItem3 only plays the bad sound; with text it
                // replaces the selected Milk, giving Bread, Eggs.
                Assert.Contains("bad", Ui.NativeOutput(() => Ui.Click(form, "menuItem3")));
                Ui.Type(form, "eggs");
                Ui.Click(form, "menuItem3");
                Assert.Equal(new[] { "Bread", "Eggs" }, Ui.Items(form.mL1));
                // menuItem6 copies the selected item to the reminders and menuItem7 copies it to
                // the clipboard; the shopping list keeps the item until menuItem4 deletes it.
                Ui.Click(form, "menuItem6");
                Assert.Equal(new[] { "Eggs" }, Ui.Items(form.mL2));
                Ui.Click(form, "menuItem7");
                Assert.Equal("Eggs", Clipboard.GetText());
                Ui.Click(form, "menuItem2");
                // In demo mode menuItem2 is refused with a message.
                Assert.Equal("This feature is not allowed in Demo Mode.", Ui.Messages.Last());
                Ui.Click(form, "menuItem4");
                Assert.Equal(new[] { "Bread" }, Ui.Items(form.mL1));
                // Deleting clears the selection, and the restart shows that both lists' changes
                // were stored.
                Assert.Equal("", form.mL1.SelectedRecordItem);
                Ui.Stop(form);
                form = Ui.Start();
                Assert.Equal(new[] { "Bread" }, Ui.Items(form.mL1));
                Assert.Equal(new[] { "Eggs" }, Ui.Items(form.mL2));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ReminderListMenu()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "call mom");
                Ui.Click(form, "AddReminder");
                HoldOpensTheMenu(form, form.mL2, "RemMenu", 6, "menuItem9", "menuItem11", "menuItem13", "menuItem14");

                // The same actions on the reminder list: menuItem9 replaces the selection with the
                // entry, menuItem13 copies it to the shopping list, menuItem14 copies it to the
                // clipboard, menuItem8 is refused in demo mode, and menuItem11 deletes it.
                Ui.Type(form, "call dad");
                Ui.Click(form, "menuItem9");
                Ui.Click(form, "menuItem13");
                Assert.Equal(new[] { "Call Dad" }, Ui.Items(form.mL1));
                Ui.Click(form, "menuItem14");
                Assert.Equal("Call Dad", Clipboard.GetText());
                Ui.Click(form, "menuItem8");
                Assert.Equal("This feature is not allowed in Demo Mode.", Ui.Messages.Last());
                Ui.Click(form, "menuItem11");
                Assert.Empty(Ui.Items(form.mL2));
                // With its only item deleted, the reminders file is left empty.
                Assert.Equal(0, new FileInfo(Ui.Dir + "PList").Length);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ClearListAsksFirst()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "milk\r");
                Ui.Type(form, "call mom");
                Ui.Click(form, "AddReminder");
                // The confirmation answer is set before each click; No must keep the list and
                // still show the question.
                Ui.Answer = DialogResult.No;
                Ui.Click(form, "ClearList1");
                Assert.Equal("Clear the Shopping List?", Ui.Messages.Last());
                Assert.Equal(new[] { "Milk" }, Ui.Items(form.mL1));
                // Yes clears the list and the selection made just before it, empties SList and
                // leaves the reminders untouched.
                Ui.Answer = DialogResult.Yes;
                Ui.Tap(form.mL1, 50, 6);
                Ui.Click(form, "ClearList1");
                Assert.Empty(Ui.Items(form.mL1));
                Assert.Equal("", form.mL1.SelectedRecordItem);
                Assert.Equal(0, new FileInfo(Ui.Dir + "SList").Length);
                Assert.Equal(new[] { "Call Mom" }, Ui.Items(form.mL2));
                // Ui.Answer is still Yes, so the reminder list is cleared too.
                Ui.Click(form, "ClearList2");
                Assert.Equal("Clear the Reminder List?", Ui.Messages.Last());
                Assert.Empty(Ui.Items(form.mL2));
                Assert.Equal(0, new FileInfo(Ui.Dir + "PList").Length);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void SettingsToggleSortAndAreKept()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread\r");
                // Ticking Bread moves it last while MiAutoSort is disabled. Switching Auto Hide
                // off then clears the selection, enables MiAutoSort and brings back alphabetical
                // order.
                Ui.Tap(form.mL1, 6, 6);
                Assert.Equal(new[] { "Milk", "Bread" }, Ui.Items(form.mL1));
                Assert.False(Item(form, "MiAutoSort").Enabled);
                Ui.Tap(form.mL1, 50, 6);
                Ui.Click(form, "MiAutoHide");
                Assert.Equal("", form.mL1.SelectedRecordItem);
                Assert.True(Item(form, "MiAutoSort").Enabled);
                Assert.Equal(new[] { "Bread", "Milk" }, Ui.Items(form.mL1));
                // With Auto Sort off, the list reverts to the order entered, with Milk first.
                Ui.Click(form, "MiAutoSort");
                Assert.Equal(new[] { "Milk", "Bread" }, Ui.Items(form.mL1));
                string[] settings = { "MiSound", "MiPID", "MiAutoSort", "MiAutoHide", "MiAutoCaps", "MiKeyClicks" };
                // Clicking the other four turns them off too, so all six settings end up
                // unchecked.
                foreach (string name in new[] { "MiSound", "MiPID", "MiAutoCaps", "MiKeyClicks" })
                    Ui.Click(form, name);
                Assert.All(settings, name => Assert.False(Item(form, name).Checked));
                Ui.Stop(form);
                // Every flag is set to 1 before the restart, so the zeros read back afterwards can
                // only come from the stored settings.
                Game.SoundFlg = Game.AutoPid = Game.AutoSort = Game.AutoHide = Game.AutoCap = Game.KeyClick = 1;
                form = Ui.Start();
                Assert.All(settings, name => Assert.False(Item(form, name).Checked));
                Assert.Equal(0, Game.SoundFlg + Game.AutoPid + Game.AutoSort + Game.AutoHide + Game.AutoCap + Game.KeyClick);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void AboutShowsNameAndVersion()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                string title = null;
                Ui.WhenShown<About>(about =>
                {
                    title = Ui.Get<Label>(about, "Label1").Text;
                    Ui.Get<Button>(about, "Button2").PerformClick();
                });
                Ui.Click(form, "MiAbout");
                Assert.Equal("BrisaVex ShopAtHand V1.0", title);
                // Button1 closes it as well, and no About window may remain open.
                Ui.WhenShown<About>(about => Ui.Get<Button>(about, "Button1").PerformClick());
                Ui.Click(form, "MiAbout");
                Assert.Empty(Application.OpenForms.OfType<About>());
                Ui.Stop(form);
            });
        }

        [Fact]
        public void RegisterRefusesTheKeyAndStoresIt()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                string[] shown = null;
                Ui.WhenShown<About>(about =>
                {
                    // The register window must show the user name, the demo count and an empty key
                    // box before a key is entered and Button2 submits it.
                    TextBox key = Ui.Get<TextBox>(about, "KeyBox");
                    shown = new[] { Ui.Get<Label>(about, "RegName").Text, Ui.Get<Label>(about, "DemoLab").Text, key.Text };
                    key.Text = "KEY-1234";
                    Ui.Get<Button>(about, "Button2").PerformClick();
                });
                Ui.Click(form, "MiRegister");
                Assert.Equal(Environment.UserName, shown[0]);
                Assert.Matches(@"^Demo, 1[45] Days Left$", shown[1]);
                Assert.Equal("", shown[2]);
                // The key is refused and both lists are disabled, yet CheckRegdat returns the
                // entered key, so it was stored.
                Assert.Equal("Registration Failed", Ui.Messages.Last());
                Assert.False(form.mL1.Enabled || form.mL2.Enabled);
                string stored = "";
                form.CheckRegdat(ref stored);
                Assert.Equal("KEY-1234", stored);

                int messages = Ui.Messages.Count;
                // A second visit shows the stored key; changing the text and leaving with Button1
                // must neither store it nor show a message.
                Ui.WhenShown<About>(about =>
                {
                    shown[2] = Ui.Get<TextBox>(about, "KeyBox").Text;
                    Ui.Get<TextBox>(about, "KeyBox").Text = "OTHER";
                    Ui.Get<Button>(about, "Button1").PerformClick();
                });
                Ui.Click(form, "MiRegister");
                Assert.Equal("KEY-1234", shown[2]);
                form.CheckRegdat(ref stored);
                Assert.Equal("KEY-1234", stored);
                Assert.Equal(messages, Ui.Messages.Count);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void HelpPagesOpenInTheBrowser()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // The native output of each click is captured. Each must name its help page as a
                // file URL under Ui.Dir, and both pages must exist.
                string main = Ui.NativeOutput(() => Ui.Click(form, "MiHelp"));
                string register = null;
                Ui.WhenShown<About>(about =>
                {
                    register = Ui.NativeOutput(() => Ui.Get<MenuItem>(about, "menuItem5").PerformClick());
                    Ui.Get<Button>(about, "Button1").PerformClick();
                });
                Ui.Click(form, "MiAbout");
                const string browser = "CreateProcess: iexplore.exe file://";
                Assert.Equal(browser + Ui.Dir + "help/Main.htm", main.Trim());
                Assert.Equal(browser + Ui.Dir + "help/Register.htm", register.Trim());
                Assert.True(File.Exists(Ui.Dir + "help/Main.htm") && File.Exists(Ui.Dir + "help/Register.htm"));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void UnloadEndsTheProgram()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                // The Quit item is clicked while Main runs, and afterwards no main window may
                // remain open.
                Ui.WhenShown<Form1>(form =>
                {
                    form.Controls.Remove(Game.gwin);
                    Ui.Click(form, "MiQuit");
                });
                Ui.Call(typeof(Form1), "Main");
                Assert.Empty(Application.OpenForms.OfType<Form1>());
            });
        }

        [Fact]
        public void CornerAnimationPlaysAfterAChange()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // Left alone, Game.tmr stays off; a change to the list starts it, and it stops
                // again within two seconds of pumping.
                Ui.Pump(2000);
                Assert.False(Game.tmr.Enabled);
                Ui.Type(form, "milk\r");
                Assert.True(Game.tmr.Enabled);
                Ui.Pump(2000);
                Assert.False(Game.tmr.Enabled);
                Assert.Equal(new Size(432, 48), Game.gwin.ZeusImageArray[0].img.Size);
                Assert.Equal(new Point(204, 0), Game.gwin.Location);
                Ui.Stop(form);
            });
        }
    }
}
