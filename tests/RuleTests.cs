/*
 * xUnit facts for the rules the user jobs rest on: the byte layout and reading of RecordFile,
 * whole-day rounding and the trial window, list sort order, tap and scroll zones, auto caps, the
 * demo item limit, the settings file and paste. The two RecordFile facts work on a temporary file
 * outside Ui.Run and close and delete it themselves. The rest run inside Ui.Run and drive Form1 or
 * the Game statics directly. A test that raises a Game flag the others rely on, RegFlg, sets it
 * back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ShopAtHand.Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void RecordFileLayout()
        {
            string path = Path.GetTempFileName();
            // The list opened here has a 25-byte string field followed by an integer, so each
            // record is 1 + 26 + 4 = 31 bytes.
            RecordFile list = Ui.OpenList(path, FileMode.Create);
            list.SetStrField(0, "Milk");
            list.SetIntField(1, 7);
            // Only record 2 is written, so the expected file starts with 31 zero bytes for record
            // 1.
            list.WriteCurrentRecord(2);
            list.CloseDatabase();
            // A record: used mark, length 25, 25 characters padded with NULs, a 4-byte integer.
            byte[] record = new byte[31];
            record[0] = 1;
            // The prefix byte is the UTF-8 count 25, Milk's bytes follow from offset 2, and 7 is
            // written little-endian at offset 27, where the integer field starts.
            record[1] = 25;
            "Milk".Select(c => (byte)c).ToArray().CopyTo(record, 2);
            record[27] = 7;
            Assert.Equal(new byte[31].Concat(record), File.ReadAllBytes(path));
            // Text of more bytes than characters, or a field of 128 or more, keeps the record's size.
            list = Ui.OpenList(path, FileMode.Create);
            // This text is 12 characters but 15 UTF-8 bytes, so the padding shrinks to 10 and two
            // records still take 62 bytes.
            list.SetStrField(0, "Crème brûlée");
            list.WriteCurrentRecord(1);
            list.WriteCurrentRecord(2);
            Assert.Equal(62, list.RecordWrite.BaseStream.Length);
            list.CloseDatabase();
            RecordFile wide = new RecordFile();
            // A 128-byte field needs a two-byte prefix, so RecordLen is 1 + 130 + 4 = 135; reading
            // 5 back from the integer shows the string field ends where AddStringField placed it.
            wide.AddStringField(128);
            wide.AddIntegerField();
            wide.OpenDatabase(path, FileMode.Create);
            wide.SetIntField(1, 5);
            wide.WriteCurrentRecord(1);
            wide.WriteCurrentRecord(2);
            wide.ReadRecord(1);
            Assert.Equal(5, wide.IntField(1));
            wide.CloseDatabase();
            File.Delete(path);
        }

        [Fact]
        public void RecordFileReading()
        {
            string path = Path.GetTempFileName();
            RecordFile list = Ui.OpenList(path, FileMode.Create);
            // The 30 characters are cut to the field's 25 by SetStrField.
            list.SetStrField(0, new string('x', 30));
            list.SetIntField(1, 3);
            list.WriteCurrentRecord(2);
            // Writing record 2 of a new file leaves 62 bytes, which is two records.
            Assert.Equal(2, list.RecordCount());
            Assert.Equal(1, list.ReadRecord(2));
            Assert.Equal(new string('x', 25), list.StrField(0));
            Assert.Equal(3, list.IntField(1));
            // The unwritten first record reads as deleted, past the end as nothing: both empty.
            Assert.Equal(0, list.ReadRecord(1));
            Assert.Equal("", list.StrField(0));
            list.ReadRecord(2);
            // After ReadRecord(2) refills the fields, reading record 3 fails past the end and
            // blanks them again, so IntField gives 0.
            Assert.Equal(0, list.ReadRecord(3));
            Assert.Equal(0, list.IntField(1));
            // A new record takes the first deleted place.
            Assert.Equal(1, list.AddCurrentRecord());
            Assert.Equal(2, list.RecordCount());
            // On a string field the float is stored as text and parsed back.
            list.SetSngField(0, 2.5f);
            Assert.Equal(2.5f, list.SngField(0));
            list.CloseDatabase();
            // With nothing set, records are added empty, each one after the last.
            list = Ui.OpenList(path, FileMode.Create);
            Assert.Equal(1, list.AddCurrentRecord());
            Assert.Equal(2, list.AddCurrentRecord());
            list.CloseDatabase();
            File.Delete(path);
        }

        [Fact]
        public void DateDiffRoundsToWholeDays()
        {
            Ui.Run(() =>
            {
                Form1 form = new Form1();
                DateTime first = new DateTime(2026, 1, 1);
                // DateDiff gives the first date minus the second in whole days: 2 days 15 hours
                // later gives -3, 2 days 12 hours later gives -2, and 3 days earlier gives 3.
                Assert.Equal(-3, form.DateDiff(first, new DateTime(2026, 1, 3, 15, 0, 0)));
                Assert.Equal(-2, form.DateDiff(first, new DateTime(2026, 1, 3, 12, 0, 0)));
                Assert.Equal(3, form.DateDiff(new DateTime(2026, 1, 4), first));
                form.Dispose();
            });
        }

        [Fact]
        public void TrialRunsFifteenDaysEitherWayAndKeepsTheKey()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                // A trial begun 16 days ago has expired, so the only message is Demo Expired and
                // both lists are disabled.
                Ui.WriteTrial(DateTime.Now.AddDays(-16), "");
                Form1 form = Ui.Start();
                Assert.Equal("Demo Expired", Ui.Messages.Single());
                Assert.False(form.mL1.Enabled || form.mL2.Enabled);
                string key = "";
                // A start date 17 days ahead has expired too, and the stored key comes back
                // through the ref argument.
                Ui.WriteTrial(DateTime.Now.AddDays(17), "ABC-123");
                Assert.Equal("Demo Expired", form.CheckRegdat(ref key));
                Assert.Equal("ABC-123", key);
                // A trial begun 14 days ago leaves 0 or 1 day.
                Ui.WriteTrial(DateTime.Now.AddDays(-14), "");
                Assert.Matches(@"^Demo, [01] Days Left$", form.CheckRegdat(ref key));
                // A file that does not read is made anew from today.
                File.WriteAllText(Ui.TrialFile, "junk");
                Assert.Matches(@"^Demo, 1[45] Days Left$", form.CheckRegdat(ref key));
                // The key is cleared, and a second check still counts from the new date.
                Assert.Equal("", key);
                Assert.Matches(@"^Demo, 1[45] Days Left$", form.CheckRegdat(ref key));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void SortOrderFollowsAutoHideAndAutoSort()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                ShopList.ShopItems ticked = new ShopList.ShopItems { ItemName = "Bread", Status = 1 };
                ShopList.ShopItems unticked = new ShopList.ShopItems { ItemName = "Milk" };
                // While AutoHide is set, a ticked item sorts after an unticked one whatever their
                // names; with AutoHide at 0 the names decide, and Bread comes first.
                Assert.True(ticked.CompareTo(unticked) > 0);
                Game.AutoHide = 0;
                Assert.True(ticked.CompareTo(unticked) < 0);
                // With AutoSort at 0, items keep the order in which they were entered.
                Game.AutoSort = 0;
                Ui.Type(form, "milk\r");
                Ui.Type(form, "bread\r");
                Assert.Equal(new[] { "Milk", "Bread" }, Ui.Items(form.mL1));
                // Auto Hide alone still sorts: the ticked item goes last.
                Game.AutoHide = 1;
                Ui.Tap(form.mL1, 6, 6);
                Assert.Equal(new[] { "Bread", "Milk" }, Ui.Items(form.mL1));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void TapZonesFollowTheRowsShown()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                Ui.WriteList("SList", 20);
                Form1 form = Ui.Start();
                ShopList list = form.mL1;
                // x 12 lies outside the tick zone, so the first row stays unticked and
                // SelectedRecord reads -2; x 11 ticks Item 00, which moves to the end.
                Ui.Tap(list, 12, 6);
                Assert.Equal(-2, list.SelectedRecord);
                Assert.Equal(0, list.sItems[0].Status);
                Ui.Tap(list, 11, 6);
                Assert.Equal("Item 00", Ui.Items(list).Last());
                Assert.Equal(1, list.sItems[19].Status);
                // One page down puts OffSet at 5, and y 30 is the third row shown, giving record 5
                // + 2 = 7, which holds Item 08 now that Item 00 has moved last.
                Ui.Press(list, list.Width - 6, 100);
                Ui.Tap(list, 13, 30);
                Assert.Equal(7, list.SelectedRecord);
                Assert.Equal("Item 08", list.SelectedRecordItem);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void ScrollStaysWithinTheList()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                Ui.WriteList("SList", 20);
                Ui.WriteList("PList", 3);
                Form1 form = Ui.Start();
                ShopList list = form.mL1;
                int x = list.Width - 6;
                // Two pages from 0 would reach 10 but stop at 7, the largest offset for 20 items.
                // The down arrow cannot pass it, and dragging far above the top stops at 0.
                Ui.Press(list, x, 100);
                Ui.Press(list, x, 130);
                Assert.Equal(7, Ui.Get<int>(list, "OffSet"));
                Ui.Press(list, x, list.Height - 6);
                Assert.Equal(7, Ui.Get<int>(list, "OffSet"));
                Ui.Mouse(list, "Down", x, 140);
                Ui.Mouse(list, "Move", x, -1000);
                Ui.Mouse(list, "Up", x, -1000);
                Assert.Equal(0, Ui.Get<int>(list, "OffSet"));
                // A list that fits does not move.
                Ui.Press(form.mL2, x, form.mL2.Height - 6);
                Assert.Equal(0, Ui.Get<int>(form.mL2, "OffSet"));
                Ui.Stop(form);
            });
        }

        [Fact]
        public void AutoCapsCapitalisesAfterEachSpace()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                TextBox box = Ui.Get<TextBox>(form, "NewText");
                // With Auto Caps on, every word starts with a capital; with it off, only the first
                // letter is raised.
                Ui.Type(form, "ice cream");
                Assert.Equal("Ice Cream", box.Text);
                box.Text = "";
                Ui.Click(form, "MiAutoCaps");
                Ui.Type(form, "ice cream");
                Assert.Equal("Ice cream", box.Text);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void DemoModeAllowsTenItemsAList()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // Ten entries fill the demo list; the eleventh is refused with a message, and the
                // count stays 10.
                for (int i = 0; i < 10; i++)
                    Ui.Type(form, "item " + i + "\r");
                Ui.Type(form, "one more\r");
                Assert.Equal("Only 10 Items are allowed in Demo Mode.", Ui.Messages.Last());
                Assert.Equal(10, form.mL1.RecordCount);
                // With the entry box empty, Enter refuses the entry first, the Add button the count.
                Ui.Get<TextBox>(form, "NewText").Text = "";
                int shown = Ui.Messages.Count;
                // Enter gives only the bad sound and no message, while the Add button adds one
                // more message.
                Assert.Contains("bad", Ui.NativeOutput(() => Ui.Type(form, "\r")));
                Assert.Equal(shown, Ui.Messages.Count);
                Ui.Click(form, "AddShop");
                Assert.Equal(shown + 1, Ui.Messages.Count);
                // The limit is per list, so the reminder list still accepts an item.
                Ui.Type(form, "call mom");
                Ui.Click(form, "AddReminder");
                Assert.Equal(1, form.mL2.RecordCount);
                Ui.Stop(form);
            });
        }

        [Fact]
        public void SettingsFileRoundTrip()
        {
            Ui.Run(() =>
            {
                Ui.Reset();
                int[] values = { 1, 0, 1, 0, 0, 1 };
                Game.SoundFlg = values[0]; Game.AutoPid = values[1]; Game.AutoSort = values[2];
                Game.AutoHide = values[3]; Game.AutoCap = values[4]; Game.KeyClick = values[5];
                // The six flags are saved, overwritten with 5 and read back, so the assertion sees
                // only what the file held.
                Game.SaveSettings();
                Game.SoundFlg = Game.AutoPid = Game.AutoSort = Game.AutoHide = Game.AutoCap = Game.KeyClick = 5;
                Game.ReadSettings();
                Assert.Equal(values, new[] { Game.SoundFlg, Game.AutoPid, Game.AutoSort, Game.AutoHide, Game.AutoCap, Game.KeyClick });
                Assert.Equal(30, new FileInfo(Ui.Dir + "settings").Length);
                // Without the file every setting reads as off.
                File.Delete(Ui.Dir + "settings");
                Game.ReadSettings();
                Assert.Equal(0, Game.SoundFlg + Game.AutoPid + Game.AutoSort + Game.AutoHide + Game.AutoCap + Game.KeyClick);
            });
        }

        [Fact]
        public void PasteAddsTheFirstClipboardLine()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.Fresh();
                // Paste is refused in demo mode, so RegFlg is raised for this test and lowered in
                // finally, because Game is shared with the other tests.
                Game.RegFlg = 1;
                try
                {
                    // Only the first clipboard line is added, exactly as written and not
                    // title-cased; copying with menuItem7 and pasting with menuItem8 puts it on
                    // the reminder list.
                    Clipboard.SetText("eggs\r\nmilk");
                    Ui.Click(form, "menuItem2");
                    Assert.Equal(new[] { "eggs" }, Ui.Items(form.mL1));
                    Ui.Tap(form.mL1, 50, 6);
                    Ui.Click(form, "menuItem7");
                    Ui.Click(form, "menuItem8");
                    Assert.Equal(new[] { "eggs" }, Ui.Items(form.mL2));
                    // An empty first line plays the bad sound and adds nothing.
                    Clipboard.SetText("\r\nmilk");
                    Assert.Contains("bad", Ui.NativeOutput(() => Ui.Click(form, "menuItem2")));
                    Assert.Equal(1, form.mL1.RecordCount);
                }
                finally
                {
                    Game.RegFlg = 0;
                }
                Ui.Stop(form);
            });
        }
    }
}
