/*
 * Stores fixed-length records in one binary file, each record being a status byte (0 for deleted
 * or never written, 1 for in use) followed by its fields in the order they were declared. Callers
 * first declare the layout with AddStringField, AddIntegerField and AddSingleField, which fix
 * RecordLen and so every record's offset, and then open the file. The same layout must be declared
 * on every run that reads the file. One current record lives in memory: ReadRecord fills it, the
 * typed getters and setters convert between field kinds, and the write methods store it. Records
 * are numbered from 1, and record n starts at byte RecordLen*(n-1).
 */
using System;
using System.IO;

namespace ShopAtHand
{
	public class RecordFile
	{		  
	     public string FileName;
		 public FileStream RecordStream;
		 public BinaryReader RecordRead;
		 public BinaryWriter RecordWrite;
		 /// <summary>
		 /// Set to 1 when the last ReadRecord found a deleted record and to 0 when it read a live
		 /// one; a read past the end leaves it unchanged.
		 /// </summary>
		 int RecordDeleted;
		 /// <summary>
		 /// Per-field tables indexed by field number, with room for at most 20 fields; FieldLens
		 /// holds the bytes a field takes on disk, and FieldType is 1 for string, 2 for integer and
		 /// 3 for single.
		 /// </summary>
		 int []FieldLens=new int[20];
		 int []FieldType=new int[20];
		 int []FieldPos = new int[20];
		 /// <summary>
		 /// FieldIndex counts the declared fields and is the next free slot; FieldOffset and
		 /// RecordLen start at 1 because byte 0 of every record is the status byte.
		 /// </summary>
		 int FieldIndex =0;
		 int FieldOffset=1;
		 /// <summary>
		 /// The current record's values; each field uses only the array that matches its type, at
		 /// its own index.
		 /// </summary>
		 string[] CurRecordStrings = new string[20];
		 int[] CurRecordIntegers = new int[20];
		 float[] CurRecordSingles = new float[20];
		 int RecordLen=1;
	     /// <summary>
	     /// Set to 1 while the stream, reader and writer are open; every method that touches the
	     /// file returns early when it is 0.
	     /// </summary>
	     public int FileOpen = 0;

		 public RecordFile()
		 {
		}
		 public void AddStringField(int tLen)
		  {
		  int tPrefix = (tLen < 128) ? 1 : 2;	// BinaryWriter's length prefix
		  FieldType[FieldIndex]=1;
		  FieldPos[FieldIndex] = FieldOffset;
		  // For AddStringField(25) the field takes 26 bytes, so a following AddIntegerField gives
		  // RecordLen 1+26+4 = 31, with the integer starting at offset 27; a 128-byte field takes
		  // 130.
		  FieldLens[FieldIndex]=tLen+tPrefix;
		  CurRecordStrings[FieldIndex]="";
		  FieldOffset = FieldOffset + tLen+tPrefix;
		  FieldIndex = FieldIndex + 1;
		  RecordLen = RecordLen + tLen+tPrefix;
		  }
		  
		 public void AddIntegerField()
		  {
		  FieldType[FieldIndex]=2;
		  FieldPos[FieldIndex] = FieldOffset;
		  FieldLens[FieldIndex]=4;
		  FieldOffset = FieldOffset + 4;
		  FieldIndex = FieldIndex + 1;
		  RecordLen = RecordLen + 4;
		  }
		   
		 public void AddSingleField()
		  {
		  FieldType[FieldIndex]=3;
		  FieldPos[FieldIndex] = FieldOffset;
		  FieldLens[FieldIndex]=4;
		  FieldOffset = FieldOffset + 4;
		  FieldIndex = FieldIndex + 1;
		  RecordLen = RecordLen + 4;
		  }
		 
 		 public int OpenDatabase(string fname, FileMode tmode)
		 {

		 // A second open while one is already open returns 0 and keeps the existing stream.
		 if( FileOpen == 1)
			 return 0;

		
		 // Any exception from the FileStream constructor, such as a missing file under
		 // FileMode.Open, becomes a return of 0.
		 try
		   {
		   RecordStream = new FileStream(fname, tmode);
		   }
		   
		 catch
		    {
			FileOpen = 0;
			return 0;
			}
		
		  // Reader and writer share one stream and so one position, which is why every method here
		  // seeks before it reads or writes.
		  RecordRead = new BinaryReader(RecordStream);
			RecordWrite = new BinaryWriter(RecordStream);
			FileName = fname;
		    FileOpen = 1;
			
		 return 1;
		}
	    public void CloseDatabase()
		{
		 if( FileOpen == 0)
		 	 return;

		 // Flush runs first so buffered bytes reach the file before the reader's Close also closes
		 // the shared stream.
		 RecordStream.Flush();
	  	 RecordRead.Close();
	     RecordWrite.Close();
 		 RecordStream.Close();
		 FileOpen = 0;
		}
				
	    public string StrField(int Index)
		 {

		 string Value = "";

		 if( Index > FieldIndex )
		 	 return "";
		
		 // Numbers come back in their ToString form, which follows the current culture.
		 switch(FieldType[Index])
		  {
		 case 1:
		 		Value = CurRecordStrings[Index];
			break;
		 case 2:
			 	Value = CurRecordIntegers[Index].ToString();
			 break;
		 case 3:
				Value = CurRecordSingles[Index].ToString();
			 break;
		 }

		 return Value;
		 }
	   public void SetStrField(int Index, string Value)
		 {
		 if( Index > FieldIndex )
		 	 return;

		 switch(FieldType[Index])
		  {
		 case 1:
			// FieldLens minus one is the text room when the prefix is one byte (25 for a 26-byte
			// field). This cut counts characters, and WriteStringField cuts again by UTF-8 bytes.
			if( Value.Length > (FieldLens[Index]-1))
			   {
			    CurRecordStrings[Index] = Value.Substring(0, (FieldLens[Index]-1));
			   }
			else
		 		CurRecordStrings[Index] = Value;
			break;
		 case 2:
			 	// Convert.ToInt32 and Convert.ToSingle throw FormatException on text that is not a
			 	// number, and the field is then left unchanged.
			 	CurRecordIntegers[Index] = System.Convert.ToInt32(Value);
			 break;
		 case 3:
				CurRecordSingles[Index] = System.Convert.ToSingle(Value);
			 break;
		 }
		}
		
		public int IntField(int Index)
		 {

		 if( Index > FieldIndex )
		 	 return System.Convert.ToInt32("");
		
		 switch(FieldType[Index])
		  {
		 case 1:
		 		
		return System.Convert.ToInt32(CurRecordStrings[Index]);

		 case 2:
				return CurRecordIntegers[Index];
		 case 3:
				// Convert.ToInt32 on a float rounds to the nearest integer, with halves going to
				// even: 2.5 gives 2 and 3.5 gives 4.
				return System.Convert.ToInt32(CurRecordSingles[Index]);
		 }

		 return 0;
		 }
		 
		public void SetIntField(int Index, int Value)
		 {
		 if( Index > FieldIndex )
		 	 return;

		 switch(FieldType[Index])
		  {
		 case 1:
		 		
					CurRecordStrings[Index] = Value.ToString();

			break;
		 case 2:
			 	CurRecordIntegers[Index] = Value;
			 break;
		 case 3:
				CurRecordSingles[Index] = System.Convert.ToSingle(Value);
			 break;
		 }
		}

		

		public float SngField(int Index)
		 {

		 if( Index > FieldIndex )
		 	 return System.Convert.ToSingle("");
		
		 switch(FieldType[Index])
		  {
		 case 1:
		 		
		return System.Convert.ToSingle(CurRecordStrings[Index]);

		 case 2:
			 	
				return System.Convert.ToSingle(CurRecordIntegers[Index]);
		 case 3:
				return CurRecordSingles[Index];
		 }

		 return 0;
		 }
		 
		public void SetSngField(int Index, float Value)
		 {
		 if( Index > FieldIndex )
		 	 return;

		 switch(FieldType[Index])
		  {
		 case 1:
		 		
					CurRecordStrings[Index] = Value.ToString();

			break;
		 case 2:
			 	// Same rounding as IntField: the float goes to the nearest integer, halves to
			 	// even.
			 	CurRecordIntegers[Index] = System.Convert.ToInt32(Value);
			 break;
		 case 3:
				CurRecordSingles[Index] = Value;
			 break;
		 }
		}
		
		public int AddCurrentRecord()
		{
		 int i;
		 byte tstat=1;
		 
		 if( FileOpen == 0)
		 	 return 0;
			
		 int tpos =0;

 		 // The first record with status 0 is reused. RecordCount seeks to the end on every pass
 		 // and GetRecordStatus seeks back to record i, so the position is set again before each
 		 // status byte is read.
 		 for ( i=1; i<=RecordCount(); i++)
				 {
				 if(GetRecordStatus( i )==0)
				    {
				    // Writing the status byte leaves the position on the record's first field,
				    // where the field loop below continues.
				    RecordWrite.BaseStream.Seek( RecordLen*i-RecordLen, SeekOrigin.Begin );
			      	RecordWrite.Write(tstat);
				 	tpos = i;
			    	break;
				    }
				 }

		 // When no deleted record is found, or the file is empty, the record is appended and
		 // numbered one past the count.
		 if(tpos==0)
		     {
		     tpos = RecordCount() + 1;  // append mode
		     RecordWrite.BaseStream.Seek( 0, SeekOrigin.End );
				RecordWrite.Write(tstat); 
		     } 
		 
		 // Fields are written in declaration order, each in exactly its FieldLens bytes, so the
		 // record fills RecordLen.
		 for (i=0; i<=FieldIndex-1; i++)
		 	 {
		     switch(FieldType[i])
			 {
			 case 1:
					WriteStringField(i);
				break;
			 case 2:
					RecordWrite.Write(CurRecordIntegers[i]);
				break;
			 case 3:
					RecordWrite.Write(CurRecordSingles[i]);
				break;
			 }
			}
		RecordWrite.Flush();

		 return tpos;		// upon success we return the current record we are appending
		}

		public void AddCurrentRecordToEnd()
		{
		 int i;
		 byte tstat=1;
		 
		 if( FileOpen == 0)
		 	 return;

		    // This always appends, even when a deleted record could be reused, and it returns no
		    // record number.
		    RecordWrite.BaseStream.Seek( 0, SeekOrigin.End );
				RecordWrite.Write(tstat); 

			
		 for (i=0; i<=FieldIndex-1; i++)
		 	 {
		     switch(FieldType[i])
			 {
			 case 1:
					WriteStringField(i);
				break;
			 case 2:
					RecordWrite.Write(CurRecordIntegers[i]);
				break;
			 case 3:
					RecordWrite.Write(CurRecordSingles[i]);
				break;
			 }
			}
		RecordWrite.Flush();
		}

		public void WriteCurrentRecord(int Record)
		{
		 int i;
		 byte tstat=1;

		 if( Record < 1)
		 	 return;

		 if( FileOpen == 0)
		 	 return;
						
		    // Seeking past the end and then writing extends the file with zero bytes, so records
		    // in the gap read as deleted. Writing record 2 to an empty file with 31-byte records
		    // gives 31 zero bytes followed by the record.
		    RecordWrite.BaseStream.Seek( RecordLen*Record-RecordLen, SeekOrigin.Begin );
			RecordWrite.Write(tstat); 
		 
		 for (i=0; i<=FieldIndex-1; i++)
		 	 {
		     switch(FieldType[i])
			 {
			 case 1:
					WriteStringField(i);
				break;
			 case 2:
					RecordWrite.Write(CurRecordIntegers[i]);
				break;
			 case 3:
					RecordWrite.Write(CurRecordSingles[i]);
				break;
			 }
			}
		RecordWrite.Flush();
		}
		
		// A string field is its length prefix (one byte, or two from 128 on as AddStringField
		// counts) and then always the same number of UTF-8 bytes: the text, cut to fit, padded
		// with NULs. So every record keeps its place in the file.
		private void WriteStringField(int Index)
		{
		 // FieldLens minus one is the text room, plus one extra byte when the prefix takes two, so
		 // fields of 128 and up lose one more: AddStringField(128) gives FieldLens 130 and a room
		 // of 128.
		 int tLen = FieldLens[Index]-1;
		 if( tLen > 128)
		 	 tLen = tLen-1;
		 string Value = CurRecordStrings[Index];
		 // Whole characters are trimmed from the end until the UTF-8 form fits. "Crème brûlée" is
		 // 12 characters but 15 bytes, so it fits a room of 25 and is padded with 10 NULs.
		 while( System.Text.Encoding.UTF8.GetByteCount(Value) > tLen)
		 	 Value = Value.Substring(0, Value.Length-1);
		 // BinaryWriter writes the UTF-8 byte count as the prefix, and a NUL is one byte, so the
		 // prefix always equals the room and the field always fills FieldLens.
		 RecordWrite.Write(Value + new string('\0', tLen-System.Text.Encoding.UTF8.GetByteCount(Value)));
		}

		public int ReadRecord(int Record)
		{
		byte tstat;
		 if( Record < 1)
		 	 return 0;

		 if( FileOpen == 0)
		 	 return 0;
						
		    RecordRead.BaseStream.Seek( RecordLen*Record-RecordLen, SeekOrigin.Begin );
		

			try
			{
			 tstat = RecordRead.ReadByte();
			}
			catch
			 {  // reading past the end of the file throws an exception
				 // The current record is blanked so callers see empty values for a missing record,
				 // and the return of 0 tells them nothing was read.
				 for (int i=0; i<=FieldIndex-1; i++)
				 {
				 switch(FieldType[i])
					 {
					 case 1:
							CurRecordStrings[i]="";
						break;
					 case 2:
							CurRecordIntegers[i]=0;
						break;
					 case 3:
							CurRecordSingles[i]=0;
						break;
					 }				  
				  }
				return 0;
			 }
			 
			 // A zero status marks a deleted or never-written record. The fields are blanked the
			 // same way and 0 is returned, but RecordDeleted tells this case apart from a read
			 // past the end.
			 if( tstat == 0)
			   {
					RecordDeleted=1; 
					for (int i=0; i<=FieldIndex-1; i++)
					{
					switch(FieldType[i])
						{
						 case 1:
							CurRecordStrings[i]="";
						break;
						 case 2:
								CurRecordIntegers[i]=0;
							break;
						 case 3:
								CurRecordSingles[i]=0;
							break;
						 }			
					} 						  
			        return 0;
				}
			 // if tstat is not zero we read the record
			 	RecordDeleted=0;


				for (int i=0; i<=FieldIndex-1; i++)
				{
				 switch(FieldType[i])
				 {
			     case 1:
					// ReadString uses the same length prefix the writer produced, so it consumes
					// exactly FieldLens bytes; the NUL padding is then stripped.
					CurRecordStrings[i]=RecordRead.ReadString().Replace("\0","");
				    break;
				 case 2:
						CurRecordIntegers[i]=RecordRead.ReadInt32();
					break;
				 case 3:
						CurRecordSingles[i]=RecordRead.ReadSingle();
				  break;
				 }
				}

		  return 1;

		}
		
	  public int RecordCount()
		{
		long tc;
		
		if( FileOpen == 0)
		 	return 0;
			
	     // Seeking to the end leaves the shared position there, so callers seek again before their
	     // next read or write.
	     RecordRead.BaseStream.Seek(0, SeekOrigin.End);
		
		 tc = RecordRead.BaseStream.Position;

		// Only whole records are counted: a 62-byte file with RecordLen 31 gives 2.
		return (int) tc/RecordLen;
		}

	
		
	  public int GetRecordStatus(int Record)
	  {
			byte tstat;
		 if( Record < 1)
		 	 return 0;

		 if( FileOpen == 0)
		 	 return 0;
						
		    RecordRead.BaseStream.Seek( RecordLen*Record-RecordLen, SeekOrigin.Begin );
		

		 // Record must lie within RecordCount, because at or past the end ReadByte throws
		 // EndOfStreamException, which is not caught here.
		 tstat = RecordRead.ReadByte();
		
			       if( tstat == 0)
					     return 0;     
			  return 1;
		 }
	  
	  		   		
	  }
}
