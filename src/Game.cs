/*
 * Holds the program's shared state as statics and drives a short sprite animation on the drawing
 * control gwin. InitGame sets the background, loads the sprite sheet and its frame offsets, and
 * switches gwin to manual refresh. It then starts a 100 ms timer whose ticks call doChars to draw
 * one frame each. SaveSettings and ReadSettings store the six option flags as one integer per
 * record in a settings file in the application directory, using the same record numbers in both
 * directions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ShopAtHand
{
	public class Game
	{	     
		public static int Score = 0;
		
		public static PPCForm gwin = new PPCForm();
		public static string ProgName = "ShopAtHand";
		
		public static string regname = "shpwah.dll";
		public static byte[] rpn = new byte[56];		
		
		public static int RegFlg = 0; 
		
		public static int SoundFlg = 1;
		public static int AutoPid = 1;
		public static int AutoSort = 1;
		public static int AutoHide = 1;
		public static int AutoCap = 1;
		public static int KeyClick =1;
		
		private static int tframe = 0;
		public static System.Windows.Forms.Timer tmr;
		/// <summary>
		/// Sorting an array of these orders it by tName through String.Compare; CompareTo throws if
		/// handed anything that is not a ShopItems.
		/// </summary>
		public struct ShopItems : System.IComparable
		{
			 public string tName;
			 public int status;
			 public int CompareTo(Object obj)
			 {
				 return System.String.Compare(tName, ((ShopItems) obj).tName);
			 }
		}
		
		public static ShopItems[] sItems = new ShopItems[20];
		

		/// <summary>
		/// Source offsets in the sprite sheet; LoadPics fills indices 0 to 7 with multiples of 48,
		/// and the other entries stay zero.
		/// </summary>
		private static int [,] character1x = new int[11,11];
		private static int [,] character1y = new int[11,11];
		private static System.Drawing.Rectangle targrect = new Rectangle();
		
		
		
		public static void InitGame()
		{
		gwin.BackColor = Color.FromArgb(182,156,131);
		
		
        LoadPics();
	    
		// With auto update off, drawing calls no longer invalidate the control, so doChars shows
		// each frame by calling BlitScreen itself.
		gwin.UpdateAuto = 0;
		gwin.SetFont("",9,0);
		tmr = new Timer();

        tmr.Tick += new EventHandler(Tick);
		tmr.Interval=100;
			   tmr.Enabled = true;
		
		}

		private static void Tick(object sender, EventArgs e)
		{
			doChars();
		}
		
		public static void ResetGame(int stlvl)
		{
		}
		
		private static void LoadPics()
		{
		  
		gwin.AddBitmap(0, "Baker2");
		
			
	for(int y=0; y <= 7; y++)
	 {
	 for(int x=0; x <= 7; x++)
		 {
		 character1x[x,y] = x*48;
	     character1y[x,y]= y*48;
	 	 }
	 }	
		
		tframe = 0;
		
		// Makes the pixel colour (106,76,48) transparent when image 0 is drawn; this works only
		// because AddBitmap has already created slot 0.
		gwin.SetBitmapColor(0,106,76,48);
		
	
		}
	
		public static void doChars()
		{
			
		
		// tframe runs 0 to 7, one frame per tick; on the ninth tick it wraps to 0 and the timer
		// stops, so the sheet plays once and ends on frame 0.
		if( tframe > 7 )
		   {
		  tframe = 0;
		  tmr.Enabled = false;
			}
		
		gwin.cls();
		DrawBitmap(0, -7,tframe);
		gwin.BlitScreen();
		
		tframe++;
		
	
		}
		
		public static void DrawBitmap(int xpos, int ypos, int frame)  
		{
			targrect.X = xpos;
			targrect.Y = ypos;
			targrect.Width = 48;
			targrect.Height=48;
		// Only column frame of row 0 is read: frame 3 takes the 48 by 48 block starting at x 144,
		// y 0.
		gwin.bmg.DrawImage(gwin.ZeusImageArray[0].img,targrect,character1x[frame,0],character1y[frame,0],48,48,GraphicsUnit.Pixel,gwin.ZeusImageArray[0].ia );
		}
		
			
		public static void SaveSettings()
		{
		RecordFile settingsfile = new RecordFile();
		settingsfile.AddIntegerField();
						
		// If the file cannot be opened nothing is written and the stored values stay as they were.
		if( settingsfile.OpenDatabase(Support.apppath()+"settings", System.IO.FileMode.OpenOrCreate ) == 0)
		  {
		  // attempt to create file failed
		  return;
		  }	
		
		// Records 1 to 6 hold SoundFlg, AutoPid, AutoSort, AutoHide, AutoCap and KeyClick, and
		// ReadSettings relies on this exact mapping.
		settingsfile.SetIntField(0, SoundFlg);
		settingsfile.WriteCurrentRecord(1);
		settingsfile.SetIntField(0, AutoPid);
		settingsfile.WriteCurrentRecord(2);
		
		settingsfile.SetIntField(0, AutoSort);
		settingsfile.WriteCurrentRecord(3);
		
		settingsfile.SetIntField(0, AutoHide);
		settingsfile.WriteCurrentRecord(4);
		
		settingsfile.SetIntField(0, AutoCap);
		settingsfile.WriteCurrentRecord(5);
		
		settingsfile.SetIntField(0, KeyClick);
		settingsfile.WriteCurrentRecord(6);
		
		settingsfile.CloseDatabase();
		}
		
		public static void ReadSettings()
		{
		RecordFile settingsfile = new RecordFile();
		
		settingsfile.AddIntegerField();

		// On failure the in-memory flags, initially 1 each, are left unchanged.
		if( settingsfile.OpenDatabase(Support.apppath()+"settings", System.IO.FileMode.OpenOrCreate ) == 0)
		  {
		  // attempt to open file failed
		  return;
		  }			
		
		settingsfile.ReadRecord(1);
		SoundFlg = settingsfile.IntField(0);
		settingsfile.ReadRecord(2);
		AutoPid = settingsfile.IntField(0);
		settingsfile.ReadRecord(3);
		AutoSort = settingsfile.IntField(0);
		settingsfile.ReadRecord(4);
		AutoHide = settingsfile.IntField(0);
		settingsfile.ReadRecord(5);
		AutoCap = settingsfile.IntField(0);
		settingsfile.ReadRecord(6);
		KeyClick = settingsfile.IntField(0);
		settingsfile.CloseDatabase();
		}
	}
}
