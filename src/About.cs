/*
 * Builds a Windows CE about dialog with a title and credits panel, a hidden registration panel
 * holding a name label and key box, and OK/Cancel buttons and menu items. Each OK or Cancel
 * control only sets DialogResult, which closes the modal form. The Help menu opens a registration
 * help page through Support. On load the title is rebuilt from Game.ProgName and the assembly
 * version.
 */
namespace ShopAtHand
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    public class About : Form
    {
        /// <summary>
        /// Registration panel; it is created with Visible set to false.
        /// </summary>
        internal Panel Panel2;
        internal Label Label5;
        internal TextBox KeyBox;
        internal Label Label6;
        internal Label RegName;
        internal Panel Panel1;
        internal PictureBox PictureBox1;
        internal Label DemoLab;
        internal Label Label7;
        internal Label Label4;
        internal Label Label3;
        internal Label Label1;
        internal Button Button1;
        internal Button Button2;
        private MainMenu mainMenu1;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private MenuItem menuItem5;

        public About()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout values are pixels, many written in hex; the picture and form icon come from
        /// resources keyed on the About type.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(About));
            this.Panel2 = new Panel();
            this.Label5 = new Label();
            this.KeyBox = new TextBox();
            this.Label6 = new Label();
            this.RegName = new Label();
            this.Panel1 = new Panel();
            this.PictureBox1 = new PictureBox();
            this.DemoLab = new Label();
            this.Label7 = new Label();
            this.Label4 = new Label();
            this.Label3 = new Label();
            this.Label1 = new Label();
            this.Button1 = new Button();
            this.Button2 = new Button();
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.menuItem5 = new MenuItem();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.Panel2.BackColor = Color.White;
            this.Panel2.Controls.Add(this.Label5);
            this.Panel2.Controls.Add(this.KeyBox);
            this.Panel2.Controls.Add(this.Label6);
            this.Panel2.Controls.Add(this.RegName);
            this.Panel2.Location = new Point(8, 136);
            this.Panel2.Size = new Size(0xd8, 0x3f);
            this.Panel2.Visible = false;
            this.Panel2.Paint += new PaintEventHandler(this.Panel2_Paint);
            this.Label5.Location = new Point(0x10, 0x1f);
            this.Label5.Size = new Size(0x1c, 0x10);
            this.Label5.Text = "Key";
            this.KeyBox.Location = new Point(0x30, 0x1d);
            this.KeyBox.Size = new Size(0x48, 0x16);
            this.KeyBox.Text = "";
            this.Label6.Location = new Point(8, 8);
            this.Label6.Size = new Size(0x30, 0x10);
            this.Label6.Text = "Name:";
            this.RegName.Location = new Point(0x38, 8);
            this.RegName.Size = new Size(0x98, 0x10);
            this.Panel1.BackColor = Color.White;
            this.Panel1.Controls.Add(this.PictureBox1);
            this.Panel1.Controls.Add(this.DemoLab);
            this.Panel1.Controls.Add(this.Label7);
            this.Panel1.Controls.Add(this.Label4);
            this.Panel1.Controls.Add(this.Label3);
            this.Panel1.Controls.Add(this.Label1);
            this.Panel1.Location = new Point(8, 8);
            this.Panel1.Size = new Size(0xd8, 0x79);
            this.Panel1.Paint += new PaintEventHandler(this.Panel1_Paint);
            this.PictureBox1.Image = (Image) manager.GetObject("PictureBox1.Image");
            this.PictureBox1.Location = new Point(0x10, 0x20);
            this.PictureBox1.Size = new Size(0x20, 0x20);
            this.DemoLab.Location = new Point(0x10, 0x60);
            this.DemoLab.Size = new Size(0xb8, 0x10);
            this.DemoLab.TextAlign = ContentAlignment.TopCenter;
            this.Label7.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.Label7.ForeColor = Color.Firebrick;
            this.Label7.Location = new Point(0x48, 0x48);
            this.Label7.Size = new Size(0x80, 0x10);
            this.Label7.Text = "www.makersite.example";
            this.Label7.TextAlign = ContentAlignment.TopCenter;
            this.Label4.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.Label4.Location = new Point(0x58, 0x30);
            this.Label4.Size = new Size(0x70, 0x10);
            this.Label4.Text = "Alex R Porter";
            this.Label4.TextAlign = ContentAlignment.TopCenter;
            this.Label3.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.Label3.Location = new Point(0x58, 0x20);
            this.Label3.Size = new Size(0x70, 0x10);
            this.Label3.Text = "Copywrite 2005";
            this.Label3.TextAlign = ContentAlignment.TopCenter;
            this.Label1.Font = new Font("Tahoma", 9f, FontStyle.Bold);
            this.Label1.Location = new Point(8, 8);
            this.Label1.Size = new Size(200, 0x10);
            this.Label1.Text = "BrisaVex Gravitation V1.0";
            this.Label1.TextAlign = ContentAlignment.TopCenter;
            this.Button1.Location = new Point(160, 0xe0);
            this.Button1.Size = new Size(0x40, 0x18);
            this.Button1.Text = "Cancel";
            this.Button1.Click += new EventHandler(this.Button1_Click);
            this.Button2.Location = new Point(8, 0xe0);
            this.Button2.Size = new Size(0x40, 0x18);
            this.Button2.Text = "Finish";
            this.Button2.Click += new EventHandler(this.Button2_Click);
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            this.menuItem1.MenuItems.Add(this.menuItem3);
            this.menuItem1.MenuItems.Add(this.menuItem4);
            this.menuItem1.Text = "File";
            this.menuItem3.Text = "OK";
            this.menuItem3.Click += new EventHandler(this.menuItem3_Click);
            this.menuItem4.Text = "Cancel";
            this.menuItem4.Click += new EventHandler(this.menuItem4_Click);
            this.menuItem2.MenuItems.Add(this.menuItem5);
            this.menuItem2.Text = "Help";
            this.menuItem5.Text = "Help with Registering";
            this.menuItem5.Click += new EventHandler(this.menuItem5_Click);
            this.BackColor = Color.Silver;
            this.ClientSize = new Size(0xea, 270);
            base.Controls.Add(this.Panel2);
            base.Controls.Add(this.Panel1);
            base.Controls.Add(this.Button1);
            base.Controls.Add(this.Button2);
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Menu = this.mainMenu1;
            this.Text = "About";
            base.Load += new EventHandler(this.About_Load);
        }

        private void menuItem5_Click(object sender, EventArgs e)
        {
            // The app path is joined to the relative help path by plain string concatenation, so
            // no separator is added between them.
            Support.runie("file://" + Support.apppath() + System.IO.Path.Combine("help", "Register.htm"));
        }

        /// <summary>
        /// Draws a one-pixel bevel inset by one pixel: light left and top edges, dark right and
        /// bottom. For this 216x63 panel the right edge is at x=214 and the bottom at y=61.
        /// </summary>
        private void Panel2_Paint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Pen pen = new Pen(Color.AliceBlue);
            graphics.DrawLine(pen, 1, this.Panel2.Height - 2, 1, 1);
            graphics.DrawLine(pen, 1, 1, this.Panel2.Width - 2, 1);
            pen.Color = Color.SteelBlue;
            graphics.DrawLine(pen, this.Panel2.Width - 2, 1, this.Panel2.Width - 2, this.Panel2.Height - 2);
            graphics.DrawLine(pen, this.Panel2.Width - 2, this.Panel2.Height - 2, 1, this.Panel2.Height - 2);
            pen.Dispose();
        }

        /// <summary>
        /// Same bevel as Panel2_Paint; this panel is 216x121, so the edges fall at x=214 and y=119.
        /// </summary>
        private void Panel1_Paint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Pen pen = new Pen(Color.AliceBlue);
            graphics.DrawLine(pen, 1, this.Panel1.Height - 2, 1, 1);
            graphics.DrawLine(pen, 1, 1, this.Panel1.Width - 2, 1);
            pen.Color = Color.SteelBlue;
            graphics.DrawLine(pen, this.Panel1.Width - 2, 1, this.Panel1.Width - 2, this.Panel1.Height - 2);
            graphics.DrawLine(pen, this.Panel1.Width - 2, this.Panel1.Height - 2, 1, this.Panel1.Height - 2);
            pen.Dispose();
        }

        /// <summary>
        /// On a modal form, setting DialogResult closes it, and ShowDialog returns this value.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        private void menuItem4_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
        }

        private void Button2_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
        }

        private void About_Load(object sender, EventArgs e)
        {
            this.Label1.Text = "BrisaVex " + Game.ProgName + " V" + Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
        }
    }
}
