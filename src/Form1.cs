/*
 * Main window of a handheld shopping-list program with two ShopList controls side by side, one
 * stored as "SList" and one as "PList", both fed from a single text box above them. Form1_Load
 * reads the settings into the Settings menu checks, creates both lists, checks the
 * trial-or-registration state kept in a small binary file under \windows, and starts a one-shot
 * timer that calls Game.InitGame once loading is done. Holding the stylus on a list starts a 500
 * ms timer whose tick opens that list's context menu at the press point, and lifting the stylus
 * first cancels it. Clipboard copy and paste go through the hidden ClipBox, and every change to a
 * list ends by enabling Game.tmr.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using InTheHand;
using System.IO;
 
namespace ShopAtHand
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        // Clipboard messages
        public const int WM_CUT   = 0x300;
        public const int WM_COPY  = 0x301;
        /// <summary>
        /// WM_PASTE and WM_COPY are sent through m_msg to ClipBox's window, so the edit control
        /// itself moves the text between its contents and the clipboard.
        /// </summary>
        public const int WM_PASTE = 0x302;
        public const int WM_CLEAR = 0x303;
        public const int WM_UNDO  = 0x304;


        #region Imports and Flags
        /// <summary>
        /// SHRecognizeGesture returns this value when the shell reports a tap-and-hold that should
        /// open a context menu; RecognizeGesture compares its result against it.
        /// </summary>
        private const uint GN_CONTEXTMENU = 1000;

        /// <summary>
        /// With SHRG_RETURNCMD the shell returns the gesture result to the caller instead of
        /// notifying a parent window, and RecognizeGesture depends on that return value.
        /// </summary>
        private const uint SHRG_RETURNCMD = 0x00000001;
        private const uint SHRG_NOTIFYPARENT = 0x00000002;
        private const uint SHRG_LONGDELAY = 0x00000008;
        private const uint SHRG_NOANIMATION = 0x00000010;

        /// <summary>
        /// Sequential layout keeps the field order that the native gesture call expects. Because
        /// this is a class, P/Invoke passes it as a pointer to the struct, and cbSize must be
        /// filled in before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SHRGINFO
        {
            public uint cbSize = 0;
            public IntPtr hwndClient = IntPtr.Zero;
            public int x = 0;
            public int y = 0;
            public uint dwFlags = 0;
        }

        [DllImport("coredll.dll", EntryPoint = "GetFocus", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetFocus();
        [DllImport("coredll.dll")]
        private static extern IntPtr SetCapture(IntPtr hWnd);
        [DllImport("coredll.dll")]
        private static extern IntPtr GetCapture();

        [DllImport("aygshell.dll")]
        private static extern uint SHRecognizeGesture(SHRGINFO shrg);
        #endregion

		
	
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem MiQuit;
        private System.Windows.Forms.MenuItem MiAbout;
        private System.Windows.Forms.MenuItem MiRegister;
        private System.Windows.Forms.MenuItem MiHelp;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Timer GameTimer;
		private System.Windows.Forms.Button AddReminder;
		private System.Windows.Forms.Button AddShop;
		private System.Windows.Forms.TextBox NewText;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenu ShopMenu;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.ContextMenu RemMenu;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem menuItem14;

        /// <summary>
        /// One-shot flag for GameTimer_Tick: it is set to 1 in Form1_Load and cleared on the first
        /// tick, so Game.InitGame runs only once.
        /// </summary>
        int fileloading = 1;
		/// <summary>
		/// FormMX and FormMY hold the last press point in the pressed list's own coordinates, and
		/// the context-menu timers open their menu at that point.
		/// </summary>
		int FormMX = 0;
        private System.Windows.Forms.Timer ShopListTimer;
        private InputPanel inputPanel1;
        private System.Windows.Forms.Timer RemListTimer;
        /// <summary>
        /// Hidden edit box used only as a go-between for the clipboard; its window handle is the
        /// target of m_msg.
        /// </summary>
        internal System.Windows.Forms.TextBox ClipBox;
        private System.Windows.Forms.MenuItem menuItem15;
        private System.Windows.Forms.MenuItem MiSound;
        private System.Windows.Forms.MenuItem MiPID;
        private System.Windows.Forms.MenuItem MiAutoSort;
        private System.Windows.Forms.MenuItem MiAutoHide;
        private System.Windows.Forms.Button ClearList1;
        private System.Windows.Forms.Button ClearList2;
        private System.Windows.Forms.MenuItem MiAutoCaps;
        private System.Windows.Forms.MenuItem MiKeyClicks;
        int FormMY = 0;
		/// <summary>
		/// mL1 is the shopping list (file "SList") and mL2 is the reminder list (file "PList").
		/// Both are created in Form1_Load rather than in InitializeComponent, so they are null
		/// until the form loads.
		/// </summary>
		public ShopList mL1;
		public ShopList mL2;
        /// <summary>
        /// Created once in Form1_Load for ClipBox's handle. Each clipboard action changes only its
        /// Msg field before sending it.
        /// </summary>
        private Message m_msg;


		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.MiQuit = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.MiAbout = new System.Windows.Forms.MenuItem();
            this.MiRegister = new System.Windows.Forms.MenuItem();
            this.MiHelp = new System.Windows.Forms.MenuItem();
            this.GameTimer = new System.Windows.Forms.Timer();
            this.AddReminder = new System.Windows.Forms.Button();
            this.AddShop = new System.Windows.Forms.Button();
            this.NewText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ShopMenu = new System.Windows.Forms.ContextMenu();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.RemMenu = new System.Windows.Forms.ContextMenu();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.ShopListTimer = new System.Windows.Forms.Timer();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.RemListTimer = new System.Windows.Forms.Timer();
            this.ClipBox = new System.Windows.Forms.TextBox();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.MiSound = new System.Windows.Forms.MenuItem();
            this.MiPID = new System.Windows.Forms.MenuItem();
            this.MiAutoSort = new System.Windows.Forms.MenuItem();
            this.MiAutoHide = new System.Windows.Forms.MenuItem();
            this.ClearList1 = new System.Windows.Forms.Button();
            this.ClearList2 = new System.Windows.Forms.Button();
            this.MiAutoCaps = new System.Windows.Forms.MenuItem();
            this.MiKeyClicks = new System.Windows.Forms.MenuItem();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem15);
            this.mainMenu1.MenuItems.Add(this.menuItem10);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.MiQuit);
            this.menuItem1.Text = "File";
            // 
            // MiQuit
            // 
            this.MiQuit.Text = "Unload";
            this.MiQuit.Click += new System.EventHandler(this.MiQuit_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.MenuItems.Add(this.MiAbout);
            this.menuItem10.MenuItems.Add(this.MiRegister);
            this.menuItem10.MenuItems.Add(this.MiHelp);
            this.menuItem10.Text = "Help";
            // 
            // MiAbout
            // 
            this.MiAbout.Text = "About";
            this.MiAbout.Click += new System.EventHandler(this.MiAbout_Click);
            // 
            // MiRegister
            // 
            this.MiRegister.Text = "Register";
            this.MiRegister.Click += new System.EventHandler(this.MiRegister_Click);
            // 
            // MiHelp
            // 
            this.MiHelp.Text = "Instructions";
            this.MiHelp.Click += new System.EventHandler(this.MiHelp_Click);
            // 
            // GameTimer
            // 
            this.GameTimer.Tick += new System.EventHandler(this.GameTimer_Tick);
            // 
            // AddReminder
            // 
            this.AddReminder.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.AddReminder.Location = new System.Drawing.Point(180, 4);
            this.AddReminder.Size = new System.Drawing.Size(36, 20);
            this.AddReminder.Text = "Add";
            this.AddReminder.Click += new System.EventHandler(this.AddReminder_Click);
            // 
            // AddShop
            // 
            this.AddShop.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.AddShop.Location = new System.Drawing.Point(8, 4);
            this.AddShop.Size = new System.Drawing.Size(36, 20);
            this.AddShop.Text = "Add";
            this.AddShop.Click += new System.EventHandler(this.AddShop_Click);
            // 
            // NewText
            // 
            this.NewText.Location = new System.Drawing.Point(48, 4);
            this.NewText.Multiline = true;
            this.NewText.Size = new System.Drawing.Size(128, 20);
            this.NewText.Text = "";
            this.NewText.KeyDown += new KeyEventHandler(this.NewText_KeyDown);
            this.NewText.LostFocus += new System.EventHandler(this.NewText_LostFocus);
            this.NewText.GotFocus += new System.EventHandler(this.NewText_GotFocus);
            this.NewText.TextChanged += new System.EventHandler(this.NewText_TextChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(132, 188);
            this.label2.Size = new System.Drawing.Size(88, 16);
            this.label2.Text = "Reminder List";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(16, 188);
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.Text = "Shopping List";
            // 
            // ShopMenu
            // 
            this.ShopMenu.MenuItems.Add(this.menuItem2);
            this.ShopMenu.MenuItems.Add(this.menuItem3);
            this.ShopMenu.MenuItems.Add(this.menuItem4);
            this.ShopMenu.MenuItems.Add(this.menuItem5);
            this.ShopMenu.MenuItems.Add(this.menuItem6);
            this.ShopMenu.MenuItems.Add(this.menuItem7);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Paste New Item From Clip Board";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Update Text";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Delete Item";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Text = "-";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "Copy to Reminder List";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "Copy to Clip Board";
            this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
            // 
            // RemMenu
            // 
            this.RemMenu.MenuItems.Add(this.menuItem8);
            this.RemMenu.MenuItems.Add(this.menuItem9);
            this.RemMenu.MenuItems.Add(this.menuItem11);
            this.RemMenu.MenuItems.Add(this.menuItem12);
            this.RemMenu.MenuItems.Add(this.menuItem13);
            this.RemMenu.MenuItems.Add(this.menuItem14);
            this.RemMenu.Popup += new System.EventHandler(this.RemMenu_Popup);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "Paste New Item From Clip Board";
            this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "Update Text";
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "Delete Item";
            this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "-";
            // 
            // menuItem13
            // 
            this.menuItem13.Text = "Copy to Shopping List";
            this.menuItem13.Click += new System.EventHandler(this.menuItem13_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Text = "Copy to Clip Board";
            this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            // 
            // ShopListTimer
            // 
            this.ShopListTimer.Interval = 500;
            this.ShopListTimer.Tick += new System.EventHandler(this.ShopListTimer_Tick);
            // 
            // RemListTimer
            // 
            this.RemListTimer.Interval = 500;
            this.RemListTimer.Tick += new System.EventHandler(this.RemListTimer_Tick);
            // 
            // ClipBox
            // 
            this.ClipBox.Location = new System.Drawing.Point(8, 244);
            this.ClipBox.Multiline = true;
            this.ClipBox.Size = new System.Drawing.Size(224, 16);
            this.ClipBox.Text = "";
            this.ClipBox.Visible = false;
            // 
            // menuItem15
            // 
            this.menuItem15.MenuItems.Add(this.MiSound);
            this.menuItem15.MenuItems.Add(this.MiPID);
            this.menuItem15.MenuItems.Add(this.MiAutoSort);
            this.menuItem15.MenuItems.Add(this.MiAutoHide);
            this.menuItem15.MenuItems.Add(this.MiAutoCaps);
            this.menuItem15.MenuItems.Add(this.MiKeyClicks);
            this.menuItem15.Text = "Settings";
            // 
            // MiSound
            // 
            this.MiSound.Checked = true;
            this.MiSound.Text = "Sound";
            this.MiSound.Click += new System.EventHandler(this.MiSound_Click);
            // 
            // MiPID
            // 
            this.MiPID.Checked = true;
            this.MiPID.Text = "Auto PID";
            this.MiPID.Click += new System.EventHandler(this.MiPID_Click);
            // 
            // MiAutoSort
            // 
            this.MiAutoSort.Checked = true;
            this.MiAutoSort.Text = "Auto Sort";
            this.MiAutoSort.Click += new System.EventHandler(this.MiAutoSort_Click);
            // 
            // MiAutoHide
            // 
            this.MiAutoHide.Checked = true;
            this.MiAutoHide.Text = "Auto Hide";
            this.MiAutoHide.Click += new System.EventHandler(this.MiAutoHide_Click);
            // 
            // ClearList1
            // 
            this.ClearList1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ClearList1.Location = new System.Drawing.Point(20, 212);
            this.ClearList1.Size = new System.Drawing.Size(72, 24);
            this.ClearList1.Text = "Clear List";
            this.ClearList1.Click += new System.EventHandler(this.ClearList1_Click);
            // 
            // ClearList2
            // 
            this.ClearList2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.ClearList2.Location = new System.Drawing.Point(136, 212);
            this.ClearList2.Size = new System.Drawing.Size(72, 24);
            this.ClearList2.Text = "Clear List";
            this.ClearList2.Click += new System.EventHandler(this.ClearList2_Click);
            // 
            // MiAutoCaps
            // 
            this.MiAutoCaps.Checked = true;
            this.MiAutoCaps.Text = "Auto Caps";
            this.MiAutoCaps.Click += new System.EventHandler(this.MiAutoCaps_Click);
            // 
            // MiKeyClicks
            // 
            this.MiKeyClicks.Checked = true;
            this.MiKeyClicks.Text = "Key Clicks";
            this.MiKeyClicks.Click += new System.EventHandler(this.MiKeyClicks_Click);
            // 
            // Form1
            // 
            this.BackColor = System.Drawing.Color.FromArgb(182, 156, 131);
            this.Controls.Add(this.ClearList2);
            this.Controls.Add(this.ClearList1);
            this.Controls.Add(this.ClipBox);
            this.Controls.Add(this.AddReminder);
            this.Controls.Add(this.AddShop);
            this.Controls.Add(this.NewText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Text = "ShopAtHand";
            this.GotFocus += new System.EventHandler(this.Form1_GotFocus);
            this.Load += new System.EventHandler(this.Form1_Load);
        }
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
			// The form's Load event does the real setup, so nothing about the lists or the
			// registration state exists before the message loop starts.
			Application.Run(new Form1());
		}

		private void MiNew_Click(object sender, System.EventArgs e)
        {
            Game.ResetGame(0);
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
            // Game.gwin is placed and cleared here, then added to Controls further down once the
            // settings have been read.
            this.Text = Game.ProgName;
			Game.gwin.Left = 204;
			Game.gwin.Top = 0;
			Game.gwin.BackColor = Color.FromArgb(182, 156, 131);
			Game.gwin.cls();


            // The settings must be read before the checks below are set, because each menu check
            // mirrors a Game flag where 1 means on and any other value means off.
            Game.ReadSettings();
            if (Game.SoundFlg == 1)
            { MiSound.Checked = true; }
            else
            { MiSound.Checked = false; }
            if (Game.AutoPid == 1)
            { MiPID.Checked = true; }
            else
            { MiPID.Checked = false; }
            if (Game.AutoSort == 1)
            { MiAutoSort.Checked = true; }
            else
            { MiAutoSort.Checked = false; }
            // Turning Auto Hide on greys out the Auto Sort item, just as MiAutoHide_Click does, so
            // the two stay consistent from startup.
            if (Game.AutoHide == 1)
            { MiAutoHide.Checked = true; MiAutoSort.Enabled = false; }
            else
            { MiAutoHide.Checked = false; }
            if (Game.AutoCap == 1)
            { MiAutoCaps.Checked = true; }
            else
            { MiAutoCaps.Checked = false; }
            if (Game.KeyClick == 1)
            { MiKeyClicks.Checked = true; }
            else
            { MiKeyClicks.Checked = false; }


            this.Controls.Add(Game.gwin);

			// The list is positioned, named and coloured before it is added to Controls. Its
			// change events only enable Game.tmr, and its mouse events drive the press-and-hold
			// context menu.
			mL1 = new global::ShopAtHand.ShopList();
			mL1.Left = 1;
			mL1.Top = 29;
			mL1.Height = 159;
			mL1.Width = 117;
			mL1.FileName = "SList";
			mL1.BackColor = System.Drawing.Color.FromArgb(255, 255, 153);
            this.Controls.Add(mL1);
			mL1.ActionChange += new ShopAtHand.ShopList.ActionChangeEventHandler(mL1_ActionChange);
			mL1.SelectionChange += new ShopAtHand.ShopList.SelectionChangeEventHandler(mL1_SelectionChange);
            mL1.MouseDown += new MouseEventHandler(mL1_MouseDown);
            mL1.MouseUp += new MouseEventHandler(mL1_MouseUp);

            mL2 = new global::ShopAtHand.ShopList();
            mL2.Left = 120;
			mL2.Top = 29;
			mL2.Height = 159;
			mL2.Width = 117;
			mL2.FileName = "PList";
			mL2.BackColor = System.Drawing.Color.FromArgb(255, 255, 153);
            mL2.CheckColorYes = System.Drawing.Color.FromArgb(150, 150, 200);
            this.Controls.Add(mL2);
            mL2.ActionChange += new ShopAtHand.ShopList.ActionChangeEventHandler(mL2_ActionChange);
			mL2.SelectionChange += new ShopAtHand.ShopList.SelectionChangeEventHandler(mL2_SelectionChange);

			// Both lists are brought to the front so they are drawn above Game.gwin and the labels
			// where they overlap.
			mL1.BringToFront();
			mL2.BringToFront();

			
			// The game set-up is handed to GameTimer rather than called here, so Game.InitGame
			// runs from the message loop after Load has finished.
			fileloading = 1;
			GameTimer.Enabled = true;

            mL1.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
			mL2.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular);
            mL2.MouseDown += new MouseEventHandler(mL2_MouseDown);
            mL2.MouseUp += new MouseEventHandler(mL2_MouseUp);

            string regval,rstring="";
            regval = "";
            // CheckRegdat returns exactly "Registered", "Demo Expired" or "Demo, N Days Left". The
            // checks below compare against those literal strings, so any change to their wording
            // must be made in both places.
            rstring=CheckRegdat(ref regval);
            if (rstring != "Registered")
                MessageBox.Show(rstring, Game.ProgName + " Demo");
            // Both lists stay enabled for registered copies and for demos with days left, and only
            // an expired demo disables them.
            if (rstring != "Demo Expired")
            { 
                mL1.Enabled = true;
                mL2.Enabled = true;
            }
            else
            {
                mL1.Enabled = false;
                mL2.Enabled = false;
            }
            if (rstring == "Registered")
            { Game.RegFlg = 1; }

            // m_msg targets ClipBox's window. All later WM_PASTE and WM_COPY messages go to that
            // handle.
            ClipBox.Focus();
            IntPtr hWnd = ClipBox.Handle;
            m_msg = Message.Create(hWnd, 0, IntPtr.Zero, IntPtr.Zero);

            // Focus goes back to the entry box after ClipBox was focused to set up m_msg.
            NewText.Focus();

		}

		private void GameTimer_Tick(object sender, System.EventArgs e)
		{
			// The timer is disabled inside the guarded branch, so later ticks can't run InitGame a
			// second time even if the timer is re-enabled.
			if (fileloading==1)
			{
				fileloading = 0;
                GameTimer.Enabled = false;
                Game.InitGame();
			}
		}

        /// <summary>
        /// Reads or creates the date file, passes the stored key out through tregval, and
        /// classifies the state. Example: a date stored 10 days ago gives datediff 10 and returns
        /// "Demo, 5 Days Left". At exactly 15 days it returns "Demo, 0 Days Left", and from 16 days
        /// on it returns "Demo Expired".
        /// </summary>
        public string CheckRegdat(ref string tregval)
        {
            DateTime tmpdate = new DateTime();
            string treg="";
            tmpdate = CheckDateFile(ref treg);
            tregval = treg;
            if (CheckReg(treg) == true)
            {
                return "Registered";
            }
            int datediff = 0;
            // Math.Abs makes a stored date that lies in the future count the same as one that many
            // days in the past.
            datediff = Math.Abs(DateDiff(tmpdate.Date, System.DateTime.Now));
            if (datediff > 15)
                return "Demo Expired";
            else
                return "Demo, " + Convert.ToString(15 - datediff) + " Days Left";
        }

        /// <summary>
        /// Returns DT1 minus DT2 in whole days, using Convert.ToInt32's round-half-to-even.
        /// Example: a stored midnight three days back against a current time of 18:00 is -3.75
        /// days, which becomes -4, and CheckRegdat then takes the absolute value 4.
        /// </summary>
        public int DateDiff(DateTime DT1, DateTime DT2)
        {
            try
            {
                TimeSpan Ts = new TimeSpan(DT1.Ticks - DT2.Ticks);
                return Convert.ToInt32(Ts.TotalDays);
            }
            catch
            {
                // Any failure, such as an overflow in the subtraction, gives 999. That is above
                // the 15-day limit, so CheckRegdat reports the demo as expired.
                return 999;
            }
        }

        /// <summary>
        /// The file holds two length-prefixed BinaryWriter strings: a date padded to 30 characters
        /// and a key padded to 20, followed by a short. The date is returned, and the trimmed key
        /// comes back through treg.
        /// </summary>
        public DateTime CheckDateFile(ref string treg)
        {
            FileStream fr = null;
            BinaryReader br;
            BinaryWriter bw;
            DateTime dr;
            string sr;
            short key = 1;

            // Today's date is the default, and it is also the value written when the file has to
            // be created.
            dr = System.DateTime.Now;

            try
            {
                fr = new FileStream(@"\windows\" + Game.regname, FileMode.Open);
                br = new BinaryReader(fr);

                br.BaseStream.Seek(0, SeekOrigin.Begin);
                sr = br.ReadString().TrimEnd();
                treg = br.ReadString().TrimEnd();
                br.Close();
                fr.Close();

                // If the text can't be parsed as a date, control jumps to the catch block, so the
                // file is then rebuilt with today's date just as if it were missing.
                dr = Convert.ToDateTime(sr);
            }
            catch
            {

                if (fr != null) fr.Close();
                // FileMode.Create starts the file over from empty, so the Seek to End below lands
                // at offset 0.
                fr = new FileStream(@"\windows\" + Game.regname, FileMode.Create);
                br = new BinaryReader(fr);
                bw = new BinaryWriter(fr);

                sr = dr.Date.ToString();
                bw.BaseStream.Seek(0, SeekOrigin.End);
                // The 30 ASCII characters plus a one-byte length prefix fill bytes 0 to 30, which
                // puts the key string at offset 31, where WriteReg writes it.
                bw.Write(sr.PadRight(30, ' '));
                sr = "";
                bw.Write(sr.PadRight(20, ' '));
                bw.Write(key);

                // The reader and writer share one FileStream, so seeking through the reader
                // rewinds the same position and the values just written are read back in the same
                // form as the normal path.
                br.BaseStream.Seek(0, SeekOrigin.Begin);
                sr = br.ReadString().TrimEnd();
                dr = Convert.ToDateTime(sr);

                treg = br.ReadString().TrimEnd();

                bw.Flush();
                br.Close();
                bw.Close();
                fr.Close();
            }

            return dr;
        }

        /// <summary>
        /// Any exception thrown by Registration.Check is treated as an unregistered key.
        /// </summary>
        public bool CheckReg(string key)
        {
            bool ret;
            try
            {
                ret = Registration.Check(Game.rpn, key);
            }
            catch
            {
                return false;
            }
            return ret;
        }

		private void MiQuit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void MiAbout_Click(object sender, System.EventArgs e)
		{
            About newform = new About();
            newform.ShowDialog();
            newform.Dispose();
		}

        private void MiHelp_Click(object sender, System.EventArgs e)
        {
            Support.runie(@"file://" + Support.apppath() + Path.Combine("help", "Main.htm"));
        }

        /// <summary>
        /// Reuses the About form as a registration dialog: it fills in the owner name, the current
        /// demo status and the stored key, then shows Panel2 for key entry.
        /// </summary>
        private void MiRegister_Click(object sender, System.EventArgs e)
        {
            string rstring = "";
            string regval = "";
            Owner ro = new Owner();
            About newform = new About();

            newform.RegName.Text = ro.Name;
            rstring = CheckRegdat(ref regval);
            newform.DemoLab.Text = rstring;
            newform.KeyBox.Text = regval;

            newform.Text = "Register";

            newform.Panel2.Visible = true;
            newform.ShowDialog();
            // Cancelling leaves the registration flag, the stored key and the list states
            // untouched.
            if (newform.DialogResult == DialogResult.Cancel)
            {
                newform.Dispose();
                return;
            }

            // The entered key is written to the file whether or not it checks out. A valid key
            // sets RegFlg and enables both lists, and an invalid one clears RegFlg and disables
            // both lists whatever the trial days left.
            if (CheckReg(newform.KeyBox.Text) == true)
            {
                Game.RegFlg = 1;
                regval = newform.KeyBox.Text;
                WriteReg(regval);
                MessageBox.Show("Registration Successful", Game.ProgName);
                NewText.Focus();
                mL1.Enabled = true;
                mL2.Enabled = true;
            }
            else
            {
                Game.RegFlg = 0;
                regval = newform.KeyBox.Text;
                WriteReg(regval);
                MessageBox.Show("Registration Failed", Game.ProgName);
                NewText.Focus();
                mL1.Enabled = false;
                mL2.Enabled = false;

            }
            newform.Dispose();
        }

        /// <summary>
        /// Writes a new key in place over the stored one at byte 31, padded to 20 characters to
        /// match the layout made by CheckDateFile. Any error, including a missing file, is
        /// swallowed, so the key is simply not saved.
        /// </summary>
        private void WriteReg(string treg)
        {
            try
            {
                FileStream fr;
                fr = new FileStream(@"\windows\" + Game.regname, FileMode.Open);
                BinaryWriter bw = new BinaryWriter(fr);
                bw.BaseStream.Seek(31, SeekOrigin.Begin);
                bw.Write(treg.PadRight(20, ' '));
                bw.Close();
                fr.Close();
            }
            catch
            {
            }



        }


		private void AddShop_Click(object sender, System.EventArgs e)
		{
            // While unregistered, the shopping list is capped at 10 items. The check runs before
            // the text is cleaned, so it applies even when the entry turns out to be empty.
            if ((Game.RegFlg == 0) && (mL1.RecordCount >= 10))
            {
                MessageBox.Show("Only 10 Items are allowed in Demo Mode.", Game.ProgName + " Demo");
                NewText.Focus();
                return;
            }

            // The entry box is multiline, so any line break left by Enter is removed before the
            // text is tested for emptiness.
            NewText.Text = NewText.Text.Replace("\r\n", "");

            NewText.Focus();
            if (NewText.Text == "")
            {
                Support.PlaySound("bad");
                return;
            }
            Support.PlaySound("Bell");
            mL1.AddRecord(NewText.Text);
            NewText.Text = "";
            // Every change to a list ends by enabling Game.tmr, and the event handlers below do
            // the same for changes made inside the lists themselves.
            Game.tmr.Enabled = true;
		}

		
		/// <summary>
		/// Same steps as AddShop_Click, with the 10-item demo cap checked against the reminder list
		/// mL2 instead.
		/// </summary>
		private void AddReminder_Click(object sender, System.EventArgs e)
		{
            if ((Game.RegFlg == 0) && (mL2.RecordCount >= 10))
            {
                MessageBox.Show("Only 10 Items are allowed in Demo Mode.", Game.ProgName + " Demo");
                NewText.Focus();
                return;
            }

            NewText.Text = NewText.Text.Replace("\r\n", "");

            NewText.Focus();
            if (NewText.Text == "")
            {
                Support.PlaySound("bad");
                return;
            }
            Support.PlaySound("Bell");
			mL2.AddRecord(NewText.Text);
            NewText.Text = "";
            Game.tmr.Enabled = true;
        }

		private void mL1_ActionChange(int Action)
		{
            Game.tmr.Enabled = true;
		}

		private void mL2_ActionChange(int Action)
		{
            Game.tmr.Enabled = true;
		}

		private void mL1_SelectionChange(int Action)
		{
            Game.tmr.Enabled = true;
		}

		private void mL2_SelectionChange(int Action)
		{
            Game.tmr.Enabled = true;
        }

		/// <summary>
		/// Capitalises input as it is typed. The first character is always uppercased, whatever the
		/// Auto Caps setting. After that, when Auto Caps is on and the character before the last
		/// one is a space, the last character is uppercased, so typing "milk b" becomes "milk B".
		/// </summary>
		private void NewText_TextChanged(object sender, System.EventArgs e)
		{
            // Assigning Text here can raise TextChanged again. The next pass finds no line break
            // left and the caps already applied, so it does not change the text again. Enter
            // leaves "\r\n" on the handheld and Environment.NewLine ("\n") under Mono.
            NewText.Text = NewText.Text.Replace("\r\n", "").Replace(Environment.NewLine, "");
            if (NewText.Text.Length == 0)
            { return; }

            if (NewText.Text.Length == 1)
            { NewText.Text = NewText.Text.ToUpper();
            // Setting Text moves the caret to the start, so it is put back at the end to let
            // typing continue.
            NewText.SelectionStart = NewText.Text.Length;
            }
            else
            {
                int n;
                string l;
                n = NewText.Text.Length;
                l = NewText.Text.Substring(n-1, 1);
                // Only the newest character is examined, so at least two characters are needed,
                // which the Length==1 branch above guarantees.
                if ((Game.AutoCap == 1)&&(NewText.Text.Substring(n - 2, 1) == " "))
                { 
                NewText.Text = NewText.Text.Substring(0, n-1) + l.ToUpper();
                NewText.SelectionStart = NewText.Text.Length;
                }
            }

		}

        /// <summary>
        /// With Auto PID on, the on-screen input panel shows while the entry box has focus and
        /// hides when focus leaves it.
        /// </summary>
        private void NewText_GotFocus(object sender, EventArgs e)
        {
            if (Game.AutoPid == 1)
                inputPanel1.Enabled = true;
        }

        private void NewText_LostFocus(object sender, EventArgs e)
        {
            if (Game.AutoPid == 1)
                inputPanel1.Enabled = false;
        }


		
		/// <summary>
		/// Records where the stylus went down and starts the 500 ms hold timer; if the stylus lifts
		/// before the tick, MouseUp stops the timer and no menu appears.
		/// </summary>
		private void mL1_MouseDown(object sender, MouseEventArgs e)
		{
  
            FormMX = e.X;
			FormMY = e.Y;
            ShopListTimer.Enabled = true;
            RecognizeGesture(GetHWnd(mL1), e.X, e.Y);
        }

		private void mL1_MouseUp(object sender, MouseEventArgs e)
		{
			ShopListTimer.Enabled = false;
		}

    
		private void mL2_MouseDown(object sender, MouseEventArgs e)
		{
            FormMX = e.X;
			FormMY = e.Y;
            RemListTimer.Enabled = true; 
            RecognizeGesture(GetHWnd(mL2), e.X, e.Y);
        }

		private void mL2_MouseUp(object sender, MouseEventArgs e)
        {
            RemListTimer.Enabled = false; 
        }

        /// <summary>
        /// Asks the shell to track a tap-and-hold at x,y on hWnd and returns true when it reports a
        /// context-menu gesture.
        /// </summary>
        private bool RecognizeGesture(IntPtr hWnd, int x, int y)
        {
            SHRGINFO shrgi = new SHRGINFO();
            shrgi.cbSize = (uint)Marshal.SizeOf(shrgi);
            shrgi.hwndClient = hWnd;
            shrgi.x = x;
            shrgi.y = y;
            shrgi.dwFlags = SHRG_RETURNCMD;
            return SHRecognizeGesture(shrgi) == GN_CONTEXTMENU;
        }

		/// <summary>
		/// Gets a control's native window handle by briefly giving the control mouse capture and
		/// reading it back, then hands capture back to whichever window held it before.
		/// </summary>
		private IntPtr GetHWnd(Control ctrl)
		{
			IntPtr hWnd = GetCapture();
			ctrl.Capture = true;
			IntPtr ret = GetCapture();
			ctrl.Capture = false;
			SetCapture(hWnd);
			return ret;
		}

		private void ShopListTimer_Tick(object sender, System.EventArgs e)
		{
            // Edit, delete, copy-across and copy-to-clipboard need a selected item, so they are
            // enabled only when SelectedRecord is 0 or more; the paste item stays available either
            // way.
            if (mL1.SelectedRecord >= 0)
            {
                menuItem3.Enabled = true;
                menuItem4.Enabled = true;
                menuItem6.Enabled = true;
                menuItem7.Enabled = true;
            }
            else
            {
                menuItem3.Enabled = false;
                menuItem4.Enabled = false;
                menuItem6.Enabled = false;
                menuItem7.Enabled = false;
            }

		    // The timer is stopped before the menu is shown so it fires once per press.
		    ShopListTimer.Enabled = false;
            ShopMenu.Show(mL1, new Point(FormMX, FormMY));
        }
    
		private void RemListTimer_Tick(object sender, System.EventArgs e)
		{
            if (mL2.SelectedRecord >= 0)
            {
                menuItem9.Enabled = true;
                menuItem11.Enabled = true;
                menuItem13.Enabled = true;
                menuItem14.Enabled = true;
            }
            else
            {
                menuItem9.Enabled = false;
                menuItem11.Enabled = false;
                menuItem13.Enabled = false;
                menuItem14.Enabled = false;
            }

			RemListTimer.Enabled = false;
			// The menu opens at FormMX,FormMY, which are mL2-relative coordinates taken from
			// mL2_MouseDown.
			RemMenu.Show(mL2,new Point(FormMX,FormMY));
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			// Only reachable while an item is selected, because ShopListTimer_Tick disables this
			// item otherwise.
			mL1.DeleteRecord(mL1.SelectedRecord);
            Support.PlaySound("pin");
            Game.tmr.Enabled = true;
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
            NewText.Text = NewText.Text.Replace("\r\n", "");
            if (NewText.Text == "")
            {
                Support.PlaySound("bad");
                return;
            }
            // Replaces the selected shopping item's text with the cleaned entry text; empty text
            // is refused with the "bad" sound.
            mL1.SelectedRecordItem=NewText.Text;
            Support.PlaySound("Ting");
            Game.tmr.Enabled = true;
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
            // Copies the selected shopping item into the reminder list without checking the demo
            // item cap.
            mL2.AddRecord(mL1.SelectedRecordItem);
            Game.tmr.Enabled = true;
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
            NewText.Text = NewText.Text.Replace("\r\n", "");
            if (NewText.Text == "")
            {
                Support.PlaySound("bad");
                return;
            }
            mL2.SelectedRecordItem=NewText.Text;
            Support.PlaySound("Ting");
            Game.tmr.Enabled = true;
		}

		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			mL2.DeleteRecord(mL2.SelectedRecord);
            Support.PlaySound("pin");
            Game.tmr.Enabled = true;
		}

		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			mL1.AddRecord(mL2.SelectedRecordItem);
            Game.tmr.Enabled = true;
		}

        /// <summary>
        /// Pastes only the first line of the clipboard as a new shopping item. WM_PASTE makes
        /// ClipBox insert the clipboard text, which is then split on '\n'; the switch keeps only
        /// piece 1 with '\r' removed, so "eggs\r\nbread" adds "eggs".
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            string clip;
            string newitem="";

            if (Game.RegFlg == 0)
            {
                MessageBox.Show("This feature is not allowed in Demo Mode.", Game.ProgName + " Demo");
                NewText.Focus();
                return;
            }
            // ClipBox is cleared first, so an empty or non-text clipboard leaves newitem empty and
            // ends with the "bad" sound.
            ClipBox.Text = "";
            m_msg.Msg = WM_PASTE;
            MessageWindow.SendMessage(ref m_msg);

            clip = ClipBox.Text;
            int n = 1;
            foreach (string z in clip.Split('\n'))
            {
                switch (n)
                {
                    case 1: 
                        {   newitem = z.Replace("\r",""); 
                            break; }
                }
                n = n + 1;
            }
            if (newitem == "")
            {
                Support.PlaySound("bad");
                return;
            }
            Support.PlaySound("Bell");
            mL1.AddRecord(newitem);
            Game.tmr.Enabled = true;
        }

        /// <summary>
        /// Copies the selected shopping item to the clipboard. ClipBox is given the text and all of
        /// it is selected, because WM_COPY copies only the selection.
        /// </summary>
        private void menuItem7_Click(object sender, EventArgs e)
        {
            ClipBox.Focus();
            ClipBox.Text = mL1.SelectedRecordItem;
            ClipBox.SelectAll();
            m_msg.Msg = WM_COPY;
            MessageWindow.SendMessage(ref m_msg);
            NewText.Focus();
        }

        private void menuItem14_Click(object sender, EventArgs e)
        {
            ClipBox.Focus();
            ClipBox.Text = mL2.SelectedRecordItem;
            ClipBox.SelectAll();
            m_msg.Msg = WM_COPY;
            MessageWindow.SendMessage(ref m_msg);
            NewText.Focus();
        }

        /// <summary>
        /// Each settings toggle flips its Game flag between 0 and 1, keeps the menu check in step,
        /// and saves the settings straight away.
        /// </summary>
        private void MiSound_Click(object sender, EventArgs e)
        {
            if (Game.SoundFlg == 0)
            {
                Game.SoundFlg = 1;
                MiSound.Checked = true;
            }
            else
            {
                Game.SoundFlg = 0;
                MiSound.Checked = false;
            }
            Game.SaveSettings();
        }

        private void MiPID_Click(object sender, EventArgs e)
        {
            if (Game.AutoPid == 0)
            {
                Game.AutoPid = 1;
                MiPID.Checked = true;
            }
            else
            {
                Game.AutoPid = 0;
                MiPID.Checked = false;
            }
            Game.SaveSettings();
        }

        private void MiAutoSort_Click(object sender, EventArgs e)
        {
            if (Game.AutoSort == 0)
            {
                Game.AutoSort = 1;
                MiAutoSort.Checked = true;
            }
            else
            {
                Game.AutoSort = 0;
                MiAutoSort.Checked = false;
            }
            // Both lists reload so that the changed setting takes effect on their current
            // contents.
            mL1.ForceRead();
            mL2.ForceRead();
            Game.SaveSettings();
        }

        private void MiAutoHide_Click(object sender, EventArgs e)
        {
            if (Game.AutoHide == 0)
            {
                Game.AutoHide = 1;
                MiAutoHide.Checked = true;
                // While Auto Hide is on, Auto Sort can't be changed from the menu; turning Auto
                // Hide off makes it available again.
                MiAutoSort.Enabled = false;
            }
            else
            {
                Game.AutoHide = 0;
                MiAutoHide.Checked = false;
                MiAutoSort.Enabled = true;
            }
            mL1.ForceRead();
            mL2.ForceRead();
            Game.SaveSettings();
        }

        /// <summary>
        /// Same as menuItem2_Click but adds the first clipboard line to the reminder list mL2.
        /// </summary>
        private void menuItem8_Click(object sender, EventArgs e)
        {
            string clip;
            string newitem = "";

            if (Game.RegFlg == 0)
            {
                MessageBox.Show("This feature is not allowed in Demo Mode.", Game.ProgName + " Demo");
                NewText.Focus();
                return;
            }
            ClipBox.Text = "";
            m_msg.Msg = WM_PASTE;
            MessageWindow.SendMessage(ref m_msg);

            clip = ClipBox.Text;
            int n = 1;
            foreach (string z in clip.Split('\n'))
            {
                switch (n)
                {
                    case 1:
                        {
                            newitem = z.Replace("\r","");
                            break;
                        }
                }
                n = n + 1;
            }
            if (newitem == "")
            {
                Support.PlaySound("bad");
                return;
            }
            Support.PlaySound("Bell");
            mL2.AddRecord(newitem);
            Game.tmr.Enabled = true;
        }

        private void RemMenu_Popup(object sender, EventArgs e)
        {
        }

        private void ClearList1_Click(object sender, EventArgs e)
        {
            // Only an explicit Yes clears the list; No returns without a sound or any change.
            DialogResult dr = MessageBox.Show("Clear the Shopping List?", 
            	"Clear Shopping List",MessageBoxButtons.YesNo);
            if (dr == DialogResult.No)
            { return; }

            Support.PlaySound("wosh");
            mL1.ClearList();
            NewText.Focus();
        }

        private void ClearList2_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Clear the Reminder List?", 
            	"Clear Reminder List",MessageBoxButtons.YesNo);
            if (dr == DialogResult.No)
            { return; }

            Support.PlaySound("wosh");
            mL2.ClearList();
            NewText.Focus();
        }

        private void MiAutoCaps_Click(object sender, EventArgs e)
        {
            if (Game.AutoCap == 0)
            {
                Game.AutoCap = 1;
                MiAutoCaps.Checked = true;
            }
            else
            {
                Game.AutoCap = 0;
                MiAutoCaps.Checked = false;
            }
            Game.SaveSettings();
        }

        /// <summary>
        /// Enter adds the entry to the shopping list mL1 only, with the same emptiness check and
        /// demo cap as AddShop_Click, and marks the key as handled. Any other key plays a click
        /// sound when Key Clicks is on.
        /// </summary>
        private void NewText_KeyDown(object sender, KeyEventArgs e)
        {
            string somename;

            if (e.KeyCode == Keys.Enter)
            {
                NewText.Text = NewText.Text.Replace("\r\n", "");

                somename = NewText.Text.Replace("\r\n", "");
                if (somename == "")
                {
                    Support.PlaySound("bad");
                    return;
                }
                if ((Game.RegFlg == 0) && (mL1.RecordCount >= 10))
                {
                    MessageBox.Show("Only 10 Items are allowed in Demo Mode.", Game.ProgName + " Demo");
                    NewText.Focus();
                    return;
                }

                NewText.Focus();
                Support.PlaySound("Bell");
                mL1.AddRecord(somename);
                NewText.Text = "";
                Game.tmr.Enabled = true;
                e.Handled = true;
                return;
            }

            if (Game.KeyClick == 0)
            { return; }

            Support.PlaySound("click");
        }

        private void MiKeyClicks_Click(object sender, EventArgs e)
        {
            if (Game.KeyClick == 0)
            {
                Game.KeyClick = 1;
                MiKeyClicks.Checked = true;
            }
            else
            {
                Game.KeyClick = 0;
                MiKeyClicks.Checked = false;
            }
            Game.SaveSettings();
        }

        private void Form1_GotFocus(object sender, EventArgs e)
        {
            // Whenever the form itself gets focus, it is passed on to the entry box so typing
            // always goes there.
            NewText.Focus();
        }

	}
}
