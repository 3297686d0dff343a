/*
 * Draws a scrollable shopping checklist as a custom control and keeps it in step with a record
 * file of name and status fields. Items live in the sItems array, of which only the first Records
 * entries count; ReadList fills it from the file, SortList orders it, SetMaxOffset derives the
 * scroll limits, and UpdatedataAll paints everything into an offscreen bitmap before copying it to
 * the screen. Taps in the left column toggle an item's check state and write that one record back,
 * taps on a name select it, and the right-hand strip scrolls by arrow, page area or dragged thumb.
 * Every file access opens the file anew with the same two-field layout; UpdateRecord targets an
 * item's stored Record position, while Save and DeleteRecord write positions in array order.
 */
namespace ShopAtHand
{
	using System;
	using Microsoft.WindowsCE.Forms;
	using System.Drawing;
	using System.Collections;
    using System.Windows.Forms;
    using System.Drawing.Imaging;
	
	public class ShopList : System.Windows.Forms.Control
	{
		/// <summary>
		/// Zero until the constructor's last line; OnPaint and OnResize do nothing while it is
		/// zero.
		/// </summary>
		private int FormLoading=0;
		private Graphics tg;
		private Graphics tgscreen;
		/// <summary>
		/// Index of the array item shown in the top row, kept between 0 and MaxOffset.
		/// </summary>
		private int OffSet=0;
		private Pen BlackPen;
		private Pen DarkPen;
		private SolidBrush BackBrush;
		private SolidBrush ForeBrush;
		private SolidBrush SliderBrush;
		private SolidBrush SliderBG;
		private SolidBrush CheckBrushNo;
		private SolidBrush CheckBrushYes;
		private SolidBrush SelectBGBrush;
		private SolidBrush SelectForeBrush;
		private Pen SliderPen;
		private SolidBrush BlackBrush;
		private SolidBrush WhiteBrush;
		/// <summary>
		/// Offscreen buffer that tg draws into; tgscreen then copies it to the control in one call.
		/// </summary>
		private Bitmap bm;
		private Bitmap chbox;
		/// <summary>
		/// Press flags for the up arrow, the down arrow and the page areas above and below the
		/// thumb. OnMouseDown sets them, its repeat loop reads them and OnMouseUp clears them.
		/// </summary>
		private int UpArrowDown=0;
		private int DownArrowDown=0;
		private int BigUpDown=0;
		private int BigDownDown=0;
		/// <summary>
		/// Thumb drag state: DragStart is the pointer Y and OrgOffset the OffSet at the moment the
		/// thumb was pressed, and OnMouseMove scrolls relative to both.
		/// </summary>
		private int DragDown=0;
		private int DragStart=0;
		private int OrgOffset=0;
		/// <summary>
		/// Four-point triangles for the arrow glyphs, with the last point repeating the first;
		/// OnResize places them against the right and bottom edges.
		/// </summary>
		private System.Drawing.Point [] UpArrow=new System.Drawing.Point[4];
		private System.Drawing.Point [] DownArrow=new System.Drawing.Point[4];
		private string mFileName;
		
		public int mAutoHide=1;
		public int mAutoSort=1;
		/// <summary>
		/// Row pitch in pixels; taps map to rows by dividing Y by it.
		/// </summary>
		private int CharHeight=12;
		private int MaxDisplay=0;
		private int MaxOffset=0;
		/// <summary>
		/// Count of valid entries at the front of sItems; the array can be longer, and slots past
		/// Records are ignored.
		/// </summary>
		private int Records=0;
		public ShopItems [] sItems=new ShopItems[5];
		/// <summary>
		/// Scratch reference used only while ResizeItems grows sItems.
		/// </summary>
		public ShopItems [] tsItems;
        /// <summary>
        /// Destination for the 8x8 check image; its Y is moved to each checked row before drawing.
        /// </summary>
        private Rectangle targrect = new Rectangle();
        /// <summary>
        /// Colour key that makes pure white pixels of the check image transparent, so only its
        /// other pixels cover the circle.
        /// </summary>
        private ImageAttributes ia = new ImageAttributes();
        private int ttvalue = 0; 
		/// <summary>
		/// Pixels of thumb travel per row of scroll, set by SetMaxOffset; zero when the list fits.
		/// </summary>
		private float MaxDragUnits=0;
		/// <summary>
		/// -2 until the first tap, and -1 after tapping below the last row or after the list is
		/// cleared, read again or an item deleted. SelectedRecordItem returns "" for either.
		/// </summary>
		private int LastSelected=-2;
		
		public delegate void ActionChangeEventHandler(int Value);
		public delegate void SelectionChangeEventHandler(int Value);
		/// <summary>
		/// ActionChange fires with 1 whenever a check is toggled; SelectionChange fires with the
		/// new index when a tap selects a different row.
		/// </summary>
		private ActionChangeEventHandler ActionChangeEvent;
		private SelectionChangeEventHandler SelectionChangeEvent;
		
		public event ActionChangeEventHandler ActionChange {
		    add { ActionChangeEvent += value; }
		    remove { ActionChangeEvent -= value; }
		}
		public event SelectionChangeEventHandler SelectionChange {
		    add { SelectionChangeEvent += value; }
		    remove { SelectionChangeEvent -= value; }
		}
		
		public ShopList()
		{
			// Size is set while FormLoading is still 0, so any resize it raises returns before
			// touching bm or tg, which are created just below.
			this.Size=new System.Drawing.Size(100,100);
			bm=new Bitmap(this.Width,this.Height);
			chbox = new Bitmap(Support.apppath()+"chbox");
			tg=Graphics.FromImage(bm);
			tgscreen=this.CreateGraphics();
			
			SliderBrush=new System.Drawing.SolidBrush(Color.DarkGray);
			SliderBG=new System.Drawing.SolidBrush(Color.White);
			SliderPen=new Pen(Color.Black);
			BackBrush=new System.Drawing.SolidBrush(BackColor);
			BlackBrush=new SolidBrush(Color.Black);
			WhiteBrush=new SolidBrush(Color.White);
			ForeBrush=new System.Drawing.SolidBrush(ForeColor);
			CheckBrushNo=new System.Drawing.SolidBrush(Color.White);
			CheckBrushYes=new System.Drawing.SolidBrush(Color.Red);
			SelectBGBrush=new System.Drawing.SolidBrush(Color.Blue);
			SelectForeBrush=new System.Drawing.SolidBrush(Color.White);
			BlackPen=new Pen(Color.Black);
			DarkPen=new Pen(Color.FromArgb(220,220,153));
            targrect.X = 4;
            targrect.Y = 4;
            targrect.Width = 8;
            targrect.Height = 8;
            ia.SetColorKey(System.Drawing.Color.FromArgb(255, 255, 255), System.Drawing.Color.FromArgb(255, 255, 255));
			FormLoading=1;
		}
		
		private void MiniList_Load(object sender, System.EventArgs e)
		{
			FormLoading=2;
		}
		~ShopList()
		{
			tg.Dispose();
			tgscreen.Dispose();
			BlackPen.Dispose();
			DarkPen.Dispose();
			SliderBrush.Dispose();
			SliderPen.Dispose();
			SliderBG.Dispose();
			BackBrush.Dispose();
			CheckBrushNo.Dispose();
			CheckBrushYes.Dispose();
			SelectBGBrush.Dispose();
			SelectForeBrush.Dispose();
			WhiteBrush.Dispose();
			BlackBrush.Dispose();
			ForeBrush.Dispose();
			bm.Dispose();
			chbox.Dispose();
		}
		
		
		/// <summary>
		/// Repaints the whole control each time: background, a separator under each row, the
		/// visible items, the scroll bar when MaxOffset is above zero, and a border. Rows run from
		/// 0 to MaxDisplay inclusive, so one extra, partly visible row is drawn; with Height 100
		/// that is 9 rows, the last starting at y 97 and clipped.
		/// </summary>
		private void UpdatedataAll()                 // Forces Full Picture Update
		{
			tg.FillRectangle(BackBrush,0,0,this.Width,this.Height);
			int LineCount;

			for(LineCount=0;LineCount<=MaxDisplay;LineCount++)
			{
				tg.DrawLine(DarkPen,14,LineCount*CharHeight+13,this.Width-4,LineCount*CharHeight+13);
			}
			
			for(LineCount=0;LineCount<=MaxDisplay;LineCount++)
			{
				if(LineCount+OffSet<Records)
				{
					if(sItems[LineCount+OffSet].Selected==0)
					{
						tg.DrawString(sItems[LineCount+OffSet].ItemName,Font,ForeBrush,14,(LineCount*CharHeight)+1);
					}else
					{
                        // A selected row gets a full-width band behind text in the selection
                        // colour.
                        tg.FillRectangle(SelectBGBrush, 1, LineCount * CharHeight + 1, this.Width, CharHeight + 1);
						tg.DrawString(sItems[LineCount+OffSet].ItemName,Font,SelectForeBrush,14,(LineCount*CharHeight+1));
					}
					// Status 0 draws an empty circle; any other value draws the same circle with
					// the check image over it.
					if(sItems[LineCount+OffSet].Status==0)
					{
                        tg.FillEllipse(CheckBrushNo,4,(LineCount*CharHeight+3),8,8);
                        tg.DrawEllipse(DarkPen,4,(LineCount*CharHeight+3),8,8);
					}else
					{
                        tg.FillEllipse(CheckBrushNo, 4, (LineCount * CharHeight + 3), 8, 8);
                        tg.DrawEllipse(DarkPen, 4, (LineCount * CharHeight + 3), 8, 8);
                        targrect.Y = LineCount * CharHeight + 3; 
                        tg.DrawImage(chbox, targrect,0,0,8,8,GraphicsUnit.Pixel, ia);

					}
				}
			}			
			
			// Arrows take the top and bottom 12 pixels, and the 11-pixel thumb sits at
			// OffSet*MaxDragUnits+12. With Height 100 and MaxOffset 12, MaxDragUnits is 64/12,
			// about 5.33, so OffSet 12 puts the thumb at y 76, ending at y 87 where the down arrow
			// begins.
			if(MaxOffset>0)     // Setup slider Bar
			{
				tg.DrawRectangle(BlackPen,this.Width-12,0,12,this.Height-1);
				tg.FillRectangle(SliderBG,this.Width-11,1,10,this.Height-2);

				if(UpArrowDown==1)
				{
					tg.DrawRectangle(BlackPen,this.Width-12,0,11,12);
					tg.FillRectangle(BlackBrush,this.Width-11,1,10,11);
					tg.FillPolygon(WhiteBrush,UpArrow);
				}else
				{
					tg.DrawRectangle(BlackPen,this.Width-12,0,11,12);
					tg.FillRectangle(SliderBrush,this.Width-11,1,10,11);
					tg.FillPolygon(BlackBrush,UpArrow);
				}
				if(DownArrowDown==1)
				{
					tg.DrawRectangle(BlackPen,this.Width-12,this.Height-13,11,12);
					tg.FillRectangle(BlackBrush,this.Width-11,this.Height-12,10,11);
					tg.FillPolygon(WhiteBrush,DownArrow);
				}else
				{
					tg.DrawRectangle(BlackPen,this.Width-12,this.Height-13,11,12);
					tg.FillRectangle(SliderBrush,this.Width-11,this.Height-12,10,11);
					tg.FillPolygon(BlackBrush,DownArrow);
				}
				tg.FillRectangle(SliderBrush,this.Width-12,Convert.ToInt32(OffSet*MaxDragUnits+12),11,11);
				tg.DrawRectangle(BlackPen,this.Width-12,Convert.ToInt32(OffSet*MaxDragUnits+12),11,11);
				tg.DrawLine(BlackPen,this.Width-9,Convert.ToInt32(OffSet*MaxDragUnits+16),this.Width-4,Convert.ToInt32(OffSet*MaxDragUnits+16));
				tg.DrawLine(BlackPen,this.Width-9,Convert.ToInt32(OffSet*MaxDragUnits+18),this.Width-4,Convert.ToInt32(OffSet*MaxDragUnits+18));
			}
			tg.DrawRectangle(BlackPen,0,0,this.Width-1,this.Height-1);
			// Only this call touches the screen; everything above draws into the bitmap.
			tgscreen.DrawImage(bm,0,0);
		}
		/// <summary>
		/// Recomputes the scroll limits from the height and Records and pulls OffSet back into
		/// range. Example: Height 100 gives MaxDisplay 99/12 = 8; with 20 records MaxOffset is 12
		/// and MaxDragUnits is (100-36)/12, about 5.33. With 6 records MaxOffset would be negative,
		/// so scrolling is disabled and OffSet is reset to 0.
		/// </summary>
		private void SetMaxOffset()
		{
			CharHeight=12;
			MaxDisplay=(this.Height-1)/CharHeight;
			MaxOffset=Records-MaxDisplay;
			if(MaxOffset<0)
			{
				MaxOffset=0;
				MaxDragUnits=0;
				OffSet=0;
			}else
			{
				MaxDragUnits=(this.Height-36)/(float)MaxOffset;
				if(OffSet>MaxOffset)
				{
					OffSet=MaxOffset;
				}
			}
		}
		/// <summary>
		/// Setting the name at once loads that file from the application directory through
		/// ReadList.
		/// </summary>
		public string FileName
		{
			set
			{
				mFileName=value;
				ReadList();
			}
			get
			{
				return mFileName;
			}
			
		}
		/// <summary>
		/// Replaces the in-memory list with the file contents, one 25-character string field and
		/// one integer field per record. It neither redraws nor resets LastSelected; ForceRead and
		/// DeleteRecord do both.
		/// </summary>
		private void ReadList()
		{
			RecordFile sDB=new RecordFile();
			sDB.AddStringField(25);
			sDB.AddIntegerField();
			
			// Cleared before opening, so a failed open leaves an empty list.
			Records=0;
			if(sDB.OpenDatabase(Support.apppath()+mFileName,System.IO.FileMode.OpenOrCreate)==0) 
            {
                return;
            }
			Records=sDB.RecordCount();
			for(int LoopCount=0;LoopCount<Records;LoopCount++)
			{
				sDB.ReadRecord(LoopCount+1);
				// Grows when the loop reaches the end of the array; with the initial 5 slots and
				// 12 records, index 5 triggers a single resize to 22 slots.
				if(LoopCount>=sItems.Length)
				{
					ResizeItems(Records+10);        // Grow by 10 records
				}
				sItems[LoopCount].ItemName=sDB.StrField(0);
				sItems[LoopCount].Status=sDB.IntField(1);
				sItems[LoopCount].Selected=0;
				// File records are numbered from 1. Record keeps each item's file position after
				// sorting reorders the array.
				sItems[LoopCount].Record=LoopCount+1;
			}
			sDB.CloseDatabase();
			SortList();
			SetMaxOffset();
		}
		/// <summary>
		/// Sorts the first Records items unless both Game.AutoSort and Game.AutoHide are zero. The
		/// order comes from ShopItems.CompareTo, reached through the comparer.
		/// </summary>
		private void SortList()
		{
			if(Game.AutoSort==0 && Game.AutoHide==0)
            {
                return;
            }
            IComparer myComparerforward = new myNormalClass();
			Array.Sort(sItems,0,Records,myComparerforward);
			// The selected item may have moved, and LastSelected moves with it.
			for(int i=0;i<Records;i++)
			{
				if(sItems[i].Selected==1){LastSelected=i;}
			}
		}
		public void Save()
		{
			RecordFile sDB=new RecordFile();
			sDB.AddStringField(25);
			sDB.AddIntegerField();
			if((sDB.OpenDatabase(Support.apppath()+mFileName,System.IO.FileMode.OpenOrCreate))==0)
				return;
			// The file's record count replaces Records. Items are written in their current array
			// order to positions 1..count, and each keeps its new position for UpdateRecord.
			Records=sDB.RecordCount();
			for(int LoopCount=0;LoopCount<Records;LoopCount++)
			{
				sDB.SetStrField(0,sItems[LoopCount].ItemName);
				sDB.SetIntField(1,sItems[LoopCount].Status);
				sDB.WriteCurrentRecord(LoopCount+1);
				sItems[LoopCount].Record=LoopCount+1;
			}
			sDB.CloseDatabase();
		}
		/// <summary>
		/// Takes an array index, not a record number, and writes that item at its stored Record
		/// position. If the open fails, nothing is written.
		/// </summary>
		public void UpdateRecord(int trecord)
		{
			RecordFile sDB=new RecordFile();
			sDB.AddStringField(25);
			sDB.AddIntegerField();
			if(sDB.OpenDatabase(Support.apppath()+mFileName,System.IO.FileMode.Open)==0)
				return;
			sDB.SetStrField(0,sItems[trecord].ItemName);
			sDB.SetIntField(1,sItems[trecord].Status);
			sDB.WriteCurrentRecord(sItems[trecord].Record);
			sDB.CloseDatabase();
		}
		/// <summary>
		/// Appends at the end of both the array and the file: with 3 items, the new one goes to
		/// index 3 with Record 4. It is written before sorting, so its Record still names the right
		/// file position after it moves in the array.
		/// </summary>
		public void AddRecord(string tdata)
		{
			int trecord=Records;
			Records++;
			
			if(trecord>=sItems.Length)
			{
				ResizeItems(trecord+10);        // Grow by 10 records
			}
			
			sItems[trecord].Selected=0;
			sItems[trecord].Record=Records;
			sItems[trecord].ItemName=tdata;
			sItems[trecord].Status=0;
			UpdateRecord(trecord);
			SortList();
			SetMaxOffset();
			UpdatedataAll();
		}
		/// <summary>
		/// Copies the whole old array, so newSize must be at least sItems.Length; new slots hold
		/// default values until filled.
		/// </summary>
		private void ResizeItems(int newSize)
		{
			tsItems=new ShopItems[newSize];
			Array.Copy(sItems,0,tsItems,0,sItems.Length);
			sItems=tsItems;
		}
		/// <summary>
		/// Takes an array index. Status 10 marks the item, then the file is recreated empty and
		/// each item whose Status is not 10 is written back in array order to positions 1, 2 and so
		/// on.
		/// </summary>
		public void DeleteRecord(int tRecord)
		{
			sItems[tRecord].Status=10;                          //Set Deleted Flag
			
			RecordFile sDB=new RecordFile();
			sDB.AddStringField(25);
			sDB.AddIntegerField();
			if(sDB.OpenDatabase(Support.apppath()+mFileName,System.IO.FileMode.Create)==0)
                return;
			int LoopCount;
			int RecordCount=1;
			for(LoopCount=0;LoopCount<Records;LoopCount++)
			{
				if(sItems[LoopCount].Status!=10)
				{
					sDB.SetStrField(0,sItems[LoopCount].ItemName);
					sDB.SetIntField(1,sItems[LoopCount].Status);
					sDB.WriteCurrentRecord(RecordCount);          //this command sets and writes the data at the specified record position
					RecordCount++;
				}
			}
			sDB.CloseDatabase();
			
			// Cleared because array indices shift once the item is gone.
			LastSelected=-1;
			ReadList();      
			// Refetch recordset from the database....otherwise all hell 
			// brakes loose...because the record count an other internals 
			// in the database objects are changed by the above function
			UpdatedataAll();
		}
		/// <summary>
		/// Drops the selection, then reloads the items from the file and redraws.
		/// </summary>
		public void ForceRead()
		{
			LastSelected=-1;
			ReadList();
			UpdatedataAll();
		}
		/// <summary>
		/// FileMode.Create empties the file; the array slots stay allocated but fall outside
		/// Records.
		/// </summary>
		public void ClearList()
		{
			RecordFile sDB=new RecordFile();
			sDB.AddStringField(25);
			sDB.AddIntegerField();
			if(sDB.OpenDatabase(Support.apppath()+mFileName,System.IO.FileMode.Create)==0)
				return;
			Records=0;
			LastSelected=-1;
			sDB.CloseDatabase();
			SetMaxOffset();
			UpdatedataAll();
		}
		/// <summary>
		/// The paint region is ignored, and the whole control is redrawn.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(FormLoading==0) return;
			UpdatedataAll();
		}
		/// <summary>
		/// The offscreen bitmap and both graphics objects are rebuilt at the new size. The arrows
		/// are anchored to the right edge: the up arrow has its base at y 8 and its tip at y 3, and
		/// the down arrow has its base at Height-8 and its tip at Height-4.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
            System.Console.WriteLine("Resize " + FormLoading.ToString());
			if(FormLoading==0) return;
			bm.Dispose();
			tg.Dispose();
			tgscreen.Dispose();
			bm=new Bitmap(this.Width,this.Height);
			tg=Graphics.FromImage(bm);
			tgscreen=this.CreateGraphics();
			UpArrow[0].X=1+this.Width-12;
			UpArrow[1].X=10+this.Width-12;
			UpArrow[2].X=6+this.Width-12;
			UpArrow[3].X=1+this.Width-12;
			UpArrow[0].Y=8;
			UpArrow[1].Y=8;
			UpArrow[2].Y=3;
			UpArrow[3].Y=8;
			
			DownArrow[0].X=2+this.Width-12;
			DownArrow[1].X=10+this.Width-12;
			DownArrow[2].X=6+this.Width-12;
			DownArrow[3].X=2+this.Width-12;
			DownArrow[0].Y=9+this.Height-17;
			DownArrow[1].Y=9+this.Height-17;
			DownArrow[2].Y=13+this.Height-17;
			DownArrow[3].Y=9+this.Height-17;
			SetMaxOffset();
			UpdatedataAll();
		}
		public Color CheckColorYes
		{
			set
			{
				CheckBrushYes.Color=value;
			}
			get
			{
				return CheckBrushYes.Color;
			}
		}
		/// <summary>
		/// Fill colour of the check circles, drawn for every visible row.
		/// </summary>
		public Color CheckColorNo
		{
			set
			{
				CheckBrushNo.Color=value;
			}
			get
			{
				return CheckBrushNo.Color;
			}
		}
		/// <summary>
		/// Replaces the cached brush so the next redraw uses the new colour; ForeColor does the
		/// same for the text brush.
		/// </summary>
		public override Color BackColor
		{
			set
			{
				base.BackColor=value;
				BackBrush.Dispose();
				BackBrush=new SolidBrush(BackColor);
			}
		}
		public int AutoHide
		{
			get{return(mAutoHide);}
			set{mAutoHide=value;}
		}
		
		public int AutoSort
		{
			get{return(mAutoSort);}
			set{mAutoSort=value;}
		}
		
		/// <summary>
		/// An index into the sorted array, not a file record number. The setter stores only the
		/// index, without touching the items' Selected flags or redrawing.
		/// </summary>
		public int SelectedRecord
		{
			set{LastSelected=value;}
			get{return(LastSelected);}
		}
		/// <summary>
		/// The setter renames the selected item, writes it to its file position and redraws without
		/// re-sorting; with no selection it does nothing.
		/// </summary>
		public string SelectedRecordItem
		{
			set
			{
				if(LastSelected<0){return;}
				sItems[LastSelected].ItemName=value;
				UpdateRecord(LastSelected);
				UpdatedataAll();
			}
			get
			{
				if(LastSelected<0){return("");}
				return(sItems[LastSelected].ItemName);
			}
		}
		
		public int RecordCount
		{
			get
			{
				return(Records);
			}
		}
		
		public override Color ForeColor
		{
			set
			{
				base.ForeColor=value;
				ForeBrush.Dispose();
				ForeBrush=new SolidBrush(ForeColor);
			}
		}
		/// <summary>
		/// Splits taps by X into the check column (2 to 11), the name area (13 to Width-13) and the
		/// scroll strip right of Width-12. Rows are found as Y/CharHeight+OffSet, so a tap at y 30
		/// with OffSet 4 hits index 6. Taps at exactly x 12 or Width-12 match no zone and only
		/// cause a redraw.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{	
			if(e.X>1 && e.X<12)
			{	
				int lpoint = e.Y/CharHeight+OffSet;
				if(lpoint>=Records){return;}
				if(ActionChangeEvent!=null)
				{
					ActionChangeEvent(1);
				}
				Support.PlaySound("check");
				
				// Toggles between 0 and 1, and any other nonzero status becomes 0. The one record
				// is written at once, and re-sorting may then move the item, for example below the
				// unchecked ones when auto-hide is on.
				if(sItems[lpoint].Status==0)
                {
                    sItems[lpoint].Status = 1;
                }
                else
                {
                    sItems[lpoint].Status = 0;
                }
				UpdateRecord(lpoint);
				SortList();
				UpdatedataAll();
				return;
			}else if(e.X>12 && e.X<this.Width-12)
			{
				int i;
				int lastselected=LastSelected;
				int lpoint = e.Y/CharHeight+OffSet;
				// A tap below the last item clears the selection without raising SelectionChange.
				if(lpoint>=Records)
				{
					LastSelected=-1;
					for(i=0;i<this.Records;i++)
					{
						sItems[i].Selected=0;
					}
					UpdatedataAll();	
					base.OnMouseDown(e);
					return;
				}
				LastSelected=e.Y/CharHeight+OffSet;
				
				if(lastselected!=LastSelected)
				{
					if(SelectionChangeEvent != null)
					{
						SelectionChangeEvent(LastSelected);
					}
				}
				
				// All flags are cleared first, so the toggle below always leaves the tapped row
				// selected and no other.
				for(i=0;i<this.Records;i++)
				{
					sItems[i].Selected=0;
				}
				
				if(sItems[LastSelected].Selected==0)
				{
					sItems[LastSelected].Selected=1;
				}else
				{
					sItems[LastSelected].Selected=0;
				}
				UpdatedataAll();
				base.OnMouseDown(e);
				return;				
			}
			else if(e.X>this.Width-12 && e.X<this.Width && e.Y>=Convert.ToInt32(OffSet*MaxDragUnits+12) && e.Y<=Convert.ToInt32(OffSet*MaxDragUnits+24))
			{
				// A press on the thumb starts a drag that OnMouseMove carries out.
				DragDown=1;
				DragStart=e.Y;
				OrgOffset=OffSet;
			}
			if(e.X>this.Width-12 && e.X<this.Width && e.Y>0 && e.Y<12)
			{
				UpArrowDown=1;
			}
			if(e.X>this.Width-12 && e.X<this.Width && e.Y>this.Height-12 && e.Y<this.Height)
			{
				DownArrowDown=1;
			}
			// Page areas lie between the up arrow and the thumb and between the thumb and the down
			// arrow.
			if(e.X>this.Width-12 && e.X<this.Width && e.Y>12 && e.Y<OffSet*MaxDragUnits+12)
			{
				BigUpDown=1;
			}
			if(e.X>this.Width-12 && e.X<this.Width && e.Y>OffSet*MaxDragUnits+24 && e.Y<this.Height-12)
			{
				BigDownDown=1;
			}
			
			// Auto-repeat: each pass moves one row for an arrow or five for a page area, clamped
			// to 0..MaxOffset, and redraws. The first repeat waits 500 ms, later ones 100 ms.
			// Application.DoEvents lets OnMouseUp run inside this loop and clear the flags; with
			// no flag set, the loop redraws and returns, which is also how a thumb press ends
			// here.
			int StartTicks;
			int now;
			int elipsedms;
			int tLoopCount=0;
			while(true)
			{
				if(UpArrowDown==1)
				{
					OffSet--;
					if(OffSet<0)
						OffSet=0;
					tLoopCount++;
				}else if(DownArrowDown==1)
				{
					OffSet++;
					if(OffSet>MaxOffset)
					{
						OffSet=MaxOffset;
					}
					tLoopCount++;
				}else if(BigUpDown==1)
				{
					OffSet-=5;
					if(OffSet<0)
					{
						OffSet=0;
					}
					tLoopCount++;
				}else if(BigDownDown==1)
				{
					OffSet+=5;
					if(OffSet>MaxOffset)
					{
						OffSet=MaxOffset;
					}
					tLoopCount++;
				}else
				{
					UpdatedataAll();
					return;
				}
				UpdatedataAll();
	
				Application.DoEvents();
			
				StartTicks=Environment.TickCount;
				bool repeat=false;
			
				while(true)
				{
					now=Environment.TickCount;
					elipsedms=now-StartTicks;
				
					// A negative difference, as when Environment.TickCount wraps, also ends the
					// wait.
					if(tLoopCount==1)
					{
						if(elipsedms<0 || elipsedms>500){repeat=true;break;}
					}else
					{
						if(elipsedms<0 || elipsedms>100){repeat=true;break;}
					}

					Application.DoEvents();
					// Only an arrow release cuts the wait short; after a page-area release, the
					// full delay runs out before the outer loop sees the cleared flag.
					if((DownArrowDown+UpArrowDown)==0){break;}
					
				}
				if(!repeat){break;}
			}
		}
	
		/// <summary>
		/// Ends every press and drag and redraws so the arrows show unpressed; it can run inside
		/// OnMouseDown's DoEvents calls, which stops the repeat loop.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			UpArrowDown=0;
			DownArrowDown=0;
			BigUpDown=0;
			BigDownDown=0;
			DragDown=0;
			UpdatedataAll();
			base.OnMouseUp (e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Scrolls by pointer travel divided by pixels per row, rounded: with MaxDragUnits
			// about 5.33, moving 16 pixels down adds 3 rows. The MaxDragUnits check avoids
			// dividing by zero when the list fits.
			if(DragDown==1 && MaxDragUnits>0)
			{
				int Units=e.Y-DragStart;
				int NewOffset=OrgOffset+Convert.ToInt32(Units/MaxDragUnits);
				if(NewOffset<0){NewOffset=0;}
				if(NewOffset>MaxOffset){NewOffset=MaxOffset;} 
				OffSet=NewOffset;
				UpdatedataAll();
			}

			
		}
		
		/// <summary>
		/// Status is 0 for unchecked and 1 for checked, and DeleteRecord uses 10 as a removal mark.
		/// Selected is 0 or 1, and Record is the item's 1-based position in the file.
		/// </summary>
		public struct ShopItems : System.IComparable
		{
			public string ItemName;
			public int Status;
			public int Selected;
			public int Record;
			
			/// <summary>
			/// Builds a key of a one-letter prefix plus the name for each side and compares the
			/// keys as strings. With Game.AutoHide at 1, unchecked items get A and others Z, so
			/// unchecked Milk (AMilk) sorts before checked Bread (ZBread); otherwise both get A and
			/// only the names decide.
			/// </summary>
			public int CompareTo(object obj)
			{
				string xx;
				string xprev;
				string xnext;
				
				if(Game.AutoHide==1)
				{
					if(Status==0){xx="A";}else{xx="Z";}
				}else{xx="A";}
				
				xprev=xx + this.ItemName;
				
				if(Game.AutoHide==1)
				{
					if(((ShopItems)obj).Status==0){xx="A";}else{xx="Z";};
				}else{xx="A";}
				xnext=xx + ((ShopItems)obj).ItemName;
				
				return String.Compare(xprev, xnext);
			}
		}
		/// <summary>
		/// This class implements the IComparer interface in a reverse sorting manner.
		/// </summary>
		 				 
		public class myReverserClass : System.Collections.IComparer 
		{
      
			// Calls CaseInsensitiveComparer.Compare with the parameters reversed.
			int IComparer.Compare(Object x, Object y) 
			{
				return( (new System.Collections.CaseInsensitiveComparer()).Compare( y, x ));
			}
		}
  
		/// <summary>
		/// This class implements the IComparer interface in a normal comparer manner.
		/// </summary>
		public class myNormalClass : System.Collections.IComparer 
		{
      
			// Calls CaseInsensitiveComparer.Compare.
			int IComparer.Compare(Object x, Object y) 
			{
				// CaseInsensitiveComparer compares strings ignoring case but passes other objects,
				// such as boxed ShopItems, to their IComparable.CompareTo, so the sort order comes
				// from ShopItems.
				return( (new System.Collections.CaseInsensitiveComparer()).Compare( x, y ));
			}
		}
	}

}
