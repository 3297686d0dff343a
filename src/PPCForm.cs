/*
 * Implements a fixed 48 by 48 drawing surface that paints into an off-screen bitmap and copies it
 * to the control. Every drawing method paints through bmg into bm. When UpdateAuto is 1 it also
 * invalidates the control, so the Paint handler copies bm to the screen; when it is 0 the caller
 * must call BlitScreen. Images live in numbered slots of ZeusImageArray, with ZeusImages marking
 * which slots exist; AddBitmap fills a slot and the other bitmap methods silently ignore slots
 * that are out of range or empty. Pen, brush and font state set through properties or SetFont
 * applies to all later drawing calls.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace ShopAtHand
{
	public class PPCForm : System.Windows.Forms.Control
	{
	private const int gwidth = 48;
	private const int gheight = 48;	

	
	/// <summary>
	/// Holds one loaded image with its source rectangle, target rectangle and colour-key
	/// attributes; imageloaded is 1 only after a successful load.
	/// </summary>
	public class ZeusImage
	{

		public Bitmap img;
		public int imageloaded = 0;
		public int srcX = 0;
		public int srcY = 0;
		public int srcH = 32;
		public int srcW = 32;
		public ImageAttributes ia = new ImageAttributes();
		public Rectangle targrect = new Rectangle();
		public bool Visible = false;
	
		/// <summary>
		/// The targ properties read and write the matching members of targrect.
		/// </summary>
		public int targX
		{
			get
			{
			return targrect.X;
			}
		set
			{
			targrect.X = value;
			}
		}
			public int targY
			{
			get
			{
			return targrect.Y;
			}
		set
			{
			targrect.Y = value;
			}
		}
			public int targWidth
			{
			get
			{
			return targrect.Width;
			}
		set
			{
			targrect.Width = value;
			}
		}
			public int targHeight
			{
			get
			{
			return targrect.Height;
			}
		set
			{
			targrect.Height = value;
			}
		}

	
	  ~ZeusImage()
		{
			try
			 {
				img.Dispose();
			}
	    catch
		   {
		   }
		}
	 
		/// <summary>
		/// Loads the file from the application directory, disposing any previously loaded image
		/// first. On any failure the image is marked unloaded and its source size set to 0. On
		/// success the source size becomes the full image size.
		/// </summary>
		public void LoadBitmap(string tfile)
		   {
		   try
			   {

				string tpath =  Support.apppath();

				if(	imageloaded == 1)
						img.Dispose();

				img = new Bitmap(tpath + tfile);
		        }
		   catch
		       {
				imageloaded = 0;
				srcW = 0;
				srcH = 0;
		   			return;
               }

				srcW = img.Width;
				srcH = img.Height;
				imageloaded = 1;
  		   }
				
	}				

		private System.Drawing.SolidBrush BrushText; 
		private System.Drawing.SolidBrush BGBrush;
		private System.Drawing.SolidBrush PenBrush; 
		private System.Drawing.Pen PenRect;
		private int tMDownFlag=0;
		private int tMX = 0;
		private int tMY = 0;
		/// <summary>
		/// Off-screen buffer that every drawing call paints into; its size is fixed by gwidth and
		/// gheight.
		/// </summary>
		private Bitmap bm = new Bitmap(gwidth,gheight);
		private Color mFormBGColor = Color.Empty;
		private Color mFormTextColor = Color.Empty;
		private Color mFormPenColor = Color.Empty;
		private Color mFormBrushColor = Color.Empty;
		private int mAutoUpdate = 1;

		/// <summary>
		/// Indexed by the style argument of SetFont: 0 regular, 1 bold, 2 italic, 3 strikeout, 4
		/// underline.
		/// </summary>
		FontStyle []fts = new FontStyle[5] {FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.Strikeout, FontStyle.Underline};
		
		public ZeusImage[] ZeusImageArray = new ZeusImage[20];
		/// <summary>
		/// Slot flags: 1 means the matching ZeusImageArray entry has been created.
		/// </summary>
		public int [] ZeusImages = new int[20];
		
		Font fnt;
		/// <summary>
		/// tg draws on the control itself, while bmg draws into bm.
		/// </summary>
		Graphics tg;
		public Graphics bmg ;
	   

	
		public PPCForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Location = new System.Drawing.Point(0,0);
			this.Size = new System.Drawing.Size(gwidth,gheight);
			
			this.BackColor = Color.FromArgb(245,245,170);
			
			// This second assignment is the one that takes effect. Each assignment also replaces
			// BGBrush through the BackColor override before BGBrush is set explicitly below.
			this.BackColor = Color.White;

			tg = CreateGraphics();
			fnt = new Font(FontFamily.GenericMonospace,8.25f, FontStyle.Regular);
			BrushText = new SolidBrush(Color.Black);
			BGBrush = new SolidBrush(Color.White);
			PenBrush = new SolidBrush(Color.Black);
			mFormBGColor = Color.White;
			mFormPenColor = Color.Black;
			mFormBrushColor = Color.Black;
			PenRect = new Pen(Color.Black);
			bmg = Graphics.FromImage(bm);
			
		    
		}
		
		~PPCForm()
		{
			tg.Dispose();
			fnt.Dispose();
			PenRect.Dispose();
			BrushText.Dispose();
			BGBrush.Dispose();
			PenBrush.Dispose();
		}

		private void PPCForm_Load(object sender, System.EventArgs e)
		{
			
		}

		private void InitializeComponent()
		{
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PPCForm_Paint);
		}

		#region Properties
	
		public int UpdateAuto
		{
		get
		   {
			return mAutoUpdate; 
		   }
		set
		   {
			mAutoUpdate = value;  
		   }
		}
		
		public Font FormFont
		{
		 get
		   {
			return fnt; 
		   }
		 set
		   {
			fnt = value;  
		   }
		}
		
		
		public Color FormPenColor
		{
		 get
		   {
			 return mFormPenColor;
		   }
		 set
		   {
			 mFormPenColor = value;
			 PenRect.Color = value;
		   }
		}
		public Color FormBrushColor
		{
		 get
		   {
			 return mFormBrushColor;
		   }
		  set
		    {
				mFormBrushColor = value;
				PenBrush.Color = value;
		   }
	    }
		#endregion
		
		#region "Mouse Properties"
		public int MX
		{ get
		 {
			 return tMX;
		 }
		 set
		  {
			 tMX = value;  
		  }
		
		}
		public int MY
		{ get
		  {
			  return tMY;
    	  }
     	set
	     {
			 tMY = value;  
	      }
		}
		/// <summary>
		/// Reading returns the current count and resets it to 0, so each press is reported to one
		/// reader only.
		/// </summary>
		public int MDownFlag
		{ get
		   {
			   // this way it can only be read once
			int tret = tMDownFlag;
			tMDownFlag = 0;
			return tret;
		   }
		set
	     {
			 tMDownFlag = value;  
	      }
		}

		#endregion
			
		
		#region "Standard Overloads"

		public override Color BackColor
		{
		 set
	    {		
		base.BackColor = value;
		
		// A new brush is built so that cls and DrawTextClear fill with the new background colour.
		BGBrush = new SolidBrush(BackColor);

		}
  		}
		
	
		
		public override Color ForeColor
		{
		 set
		   {
		   base.ForeColor = value;
		   mFormTextColor = value;
		   BrushText.Color = value;
		   }
     	}
		#endregion

		#region methods
	/// <summary>
	/// Counts mouse events since the last MDownFlag read, capped at 1000000, and records the latest
	/// position.
	/// </summary>
	public void IncMouse(int tx, int ty)
	{
	tMDownFlag = tMDownFlag + 1;
	if(tMDownFlag > 1000000)
		tMDownFlag = 1000000;
	
	tMX = tx;
	tMY = ty;
	}
	public void SetBitmapColor(int titem, int tred, int tgreen, int tblue)
	{
	if(titem >= this.ZeusImageArray.Length)
		return;

	if( this.ZeusImages[titem] == 0)
		return;
	
	
	// Using the same colour as low and high bound makes exactly that colour transparent when the
	// image is drawn with these attributes.
	this.ZeusImageArray[titem].ia.SetColorKey(Color.FromArgb(tred, tgreen, tblue), Color.FromArgb(tred, tgreen, tblue));
	

	}
	
	public void ClearBitmapColor(int titem)
	{
	if(titem >= this.ZeusImageArray.Length)
		return;

	if( this.ZeusImages[titem] == 0)
		return;

	this.ZeusImageArray[titem].ia.ClearColorKey();
	}

	
	public void SetBitmapSource(int titem, int xpos, int ypos, int W, int H)
		{
		
		if(titem >= this.ZeusImageArray.Length)
			return;

		if( this.ZeusImages[titem] == 0)
			return;
	
		this.ZeusImageArray[titem].srcY = ypos;
		this.ZeusImageArray[titem].srcX = xpos;
		this.ZeusImageArray[titem].srcW = W;
		this.ZeusImageArray[titem].srcH = H;
		}
	
	public void SetBitmapTarget(int titem, int xpos, int ypos, int W, int H)
		{
		
		if(titem >= this.ZeusImageArray.Length)
			return;

		if( this.ZeusImages[titem] == 0)
			return;
	
		this.ZeusImageArray[titem].targY = ypos;
		this.ZeusImageArray[titem].targX = xpos;
		this.ZeusImageArray[titem].targWidth = W;
		this.ZeusImageArray[titem].targHeight = H;
		}
	
		
	
	 /// <summary>
	 /// Fills the whole buffer with the background brush.
	 /// </summary>
	 public void cls()
		 {
		bmg.FillRectangle(BGBrush, 0,0,gwidth,gheight);
		if(mAutoUpdate == 1)
			Invalidate();
		 }

	 public void cls(int xpos, int ypos, int twidth, int theight)
		{
	    bmg.FillRectangle(BGBrush, xpos, ypos, twidth, theight);
		if(mAutoUpdate == 1)		
			Invalidate();
		}

 	public void SetFont(string tFont, float tSize, int tStyle)
		   {
		   
			// '-' and '+' pick two fixed font names, and an empty name keeps the current family. A
			// size below 1 becomes 8.25, and a style outside 0 to 4 becomes regular. The current
			// name is read before the old font is disposed.
			if( tFont == "-")
				tFont = "Courier New";
			if( tFont == "+")
				tFont = "Tahoma";
			if( tFont == "")
				tFont = this.FormFont.Name;
			if( tSize < 1)
				tSize = 8.25f;
			if(( tStyle > 4) || (tStyle < 0))
				tStyle = 0;

			fnt.Dispose();
			fnt = new Font(tFont, tSize,fts[tStyle]);
			}
		public void BlitScreen()
			{
			tg.DrawImage(bm, 0,0);
			}
		
		public void Rectangle(int xpos, int ypos, int twidth, int theight)
		{
	    bmg.DrawRectangle(PenRect, xpos, ypos, twidth, theight );
		if(mAutoUpdate == 1)
			Invalidate();	
		}
		
		public void FillRectangle(int xpos, int ypos, int twidth, int theight)
		{
	    bmg.FillRectangle(PenBrush, xpos, ypos, twidth, theight );
		if(mAutoUpdate == 1)		
			Invalidate();
		}

	
	public void Line(int xpos, int ypos, int xend, int yend)
		{
	    bmg.DrawLine(PenRect, xpos, ypos, xend, yend );
		if(mAutoUpdate == 1)			
			Invalidate();
		}
		
		
	public void Ellipse(int xpos, int ypos, int twidth, int theight)
		{
	    bmg.DrawEllipse(PenRect, xpos, ypos, twidth, theight );
			if(mAutoUpdate == 1)			
			Invalidate();
		}
		
	
		public void FillEllipse(int xpos, int ypos, int twidth, int theight)
		{
	    bmg.FillEllipse(PenBrush, xpos, ypos, twidth, theight );
		if(mAutoUpdate == 1)			
			Invalidate();
		}
		
	public void DrawTextClear(int winxpos, int winypos, string wintext)
		{
		
		SizeF sizeSize = bmg.MeasureString(wintext, fnt);

		// The cleared box is one pixel wider and taller than the measured text, so leftovers from
		// earlier text in that spot are erased.
		bmg.FillRectangle(BGBrush,winxpos, winypos, (int)sizeSize.Width+1, (int)sizeSize.Height+1);
		bmg.DrawString(wintext, fnt, BrushText, winxpos, winypos);
		if(mAutoUpdate == 1)			
			Invalidate();
		
		}

	public void DrawTextCenter(int winxpos, int winypos, string wintext)
		{
	    
		SizeF sizeSize = bmg.MeasureString(wintext, fnt);
		
		// Centres horizontally on winxpos: text 40 pixels wide at x 100 starts at 80. winypos
		// stays the top edge.
		bmg.DrawString(wintext, fnt, BrushText, winxpos-sizeSize.Width/2, winypos);
		if(mAutoUpdate == 1)			
			Invalidate();
		
		}

	public void DrawText(int winxpos, int winypos, string wintext)
		{
		bmg.DrawString(wintext, fnt, BrushText, winxpos, winypos);
		if(mAutoUpdate == 1)
			Invalidate();
		}
		
	public void AddBitmap(int myitem, int targX, int targY, int targW, int targH, int srcX, int srcY, int srcW, int srcH, string myfile)  
		{
		if( myitem < 0)
			return;

		// A slot is created only on first use. Reloading an existing slot reuses its object and
		// attributes, so a colour key set earlier is kept.
		if( this.ZeusImages[myitem] == 0)
			{
			this.ZeusImages[myitem] = 1;
			this.ZeusImageArray[myitem] = new ZeusImage();
			}

		this.ZeusImageArray[myitem].LoadBitmap(myfile);
		
		this.ZeusImageArray[myitem].srcY = srcY; 
		this.ZeusImageArray[myitem].srcX = srcX;
		this.ZeusImageArray[myitem].srcH = srcH;
		this.ZeusImageArray[myitem].srcW = srcW;

		this.ZeusImageArray[myitem].targX = targX;
		this.ZeusImageArray[myitem].targY = targY;
		this.ZeusImageArray[myitem].targHeight = targH;
		this.ZeusImageArray[myitem].targWidth = targW;
		this.ZeusImageArray[myitem].Visible = false;
		} 
	
	public void AddBitmap(int myitem, string myfile)  
		{
		if( myitem < 0)
			return;

		if( this.ZeusImages[myitem] == 0)
			{
			this.ZeusImages[myitem] = 1;
			this.ZeusImageArray[myitem] = new ZeusImage();
			}
		

		this.ZeusImageArray[myitem].LoadBitmap(myfile);
		
		this.ZeusImageArray[myitem].srcY = 0; 
		this.ZeusImageArray[myitem].srcX = 0;

		this.ZeusImageArray[myitem].targX = 0;
		this.ZeusImageArray[myitem].targY = 0;
		// The target size copies the loaded image size, which is 0 by 0 if loading failed. The
		// image starts hidden.
		this.ZeusImageArray[myitem].targHeight = this.ZeusImageArray[myitem].srcH;
		this.ZeusImageArray[myitem].targWidth = this.ZeusImageArray[myitem].srcW;
		this.ZeusImageArray[myitem].Visible = false;
		} 
		
	#endregion
	
		
		/// <summary>
		/// Repaints by copying the whole buffer at the origin, ignoring the clip region in e.
		/// </summary>
		private void PPCForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		tg.DrawImage(bm, 0,0);		
		}
	
	}
}
