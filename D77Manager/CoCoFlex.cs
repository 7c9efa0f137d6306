/*
 * Reads FLEX-layout images: the volume record in track 0 sector 3, the directory list and file
 * contents. Directory and file sectors are chained, with bytes 0 and 1 of each holding the next
 * track and sector. Both walks use one shared DiskIO whose callback follows that link. Cat walks
 * the directory from track 0 sector 5, the name lookup filters that list, and ReadBinary opens the
 * single matching entry and streams its chain. The listing and reading entry points first check
 * that the image is FLEX, which also sets the sectors per track used for linked reads.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using OS = D77Library.OS;
using Msg = D77Library.D77Msg;

namespace D77Manager {
 public class CoCoFlex : CoCo {
  public class FlexInfo {
   public string VolumeName;
   public int VolumeNo;
   public int StartEmptyTrack;
   public int StartEmptySector;
   public int EndEmptyTrack;
   public int EndEmptySector;
   public int EmptySectors;
   public string FormatDate;
   public int DiskType;
  }

  public class FileInfo {
   public string FileName;
   public int Bytes;
   public int StartTrack;
   public int StartSector;
   public int EndTrack;
   public int EndSector;
   public int Sectors;
   public byte Protect;
   public byte RandomFile;
   public string CreateDate;
   public byte Year;
   public byte Month;
   public byte Day;
   /// <summary>
   /// Track, sector and offset of the directory entry this record was read from.
   /// </summary>
   public int dirTrack;
   public int dirSector;
   public int dirPosition;

   /// <summary>
   /// Equality and hashing use only FileName.
   /// </summary>
   public override bool Equals(object obj) {
    if( null == obj || GetType() != obj.GetType() ) return false;
    FileInfo d = (FileInfo)obj;
    return this.FileName.Equals(d.FileName);
   }

   public override int GetHashCode() {
    return this.FileName.GetHashCode();
   }
  }

  private DiskIO disk;
  private FileInfo fileInfo;
  private FlexInfo volumeInfo;
  private int chainSectors;

  public FlexInfo VolumeInfo {
   get{
    this.CheckDisk();
    DiskIO disk = new DiskIO();
    disk.Track = 0;
    disk.Sector = 3;
    // The volume name starts at byte 0x10. The other fields are read by absolute index, with
    // two-byte values stored high byte first.
    disk.Position = 0x10;
    this.DiskReadFlex( ref disk );
    byte[] flexDatBuf = disk.Buffer;

    this.volumeInfo.VolumeName = this.GetFileName( disk );
    this.volumeInfo.VolumeNo = flexDatBuf[0x1b]*0x100 + flexDatBuf[0x1c];
    this.volumeInfo.StartEmptyTrack = flexDatBuf[0x1d];
    this.volumeInfo.StartEmptySector = flexDatBuf[0x1e];
    this.volumeInfo.EndEmptyTrack = flexDatBuf[0x1f];
    this.volumeInfo.EndEmptySector = flexDatBuf[0x20];
    this.volumeInfo.EmptySectors = flexDatBuf[0x21]*0x100 + flexDatBuf[0x22];
    this.volumeInfo.DiskType = flexDatBuf[0x26]*0x100 + flexDatBuf[0x27];
    // The offset is relative to Position 0x10, so the date comes from bytes 0x23 to 0x25.
    this.volumeInfo.FormatDate = this.GetFileDate( disk, 0x13 );

    return this.volumeInfo;
   }
  }

  public CoCoFlex() {
   this.disk = new DiskIO();
   this.volumeInfo = new FlexInfo();
  }

  public CoCoFlex( string filePath ) : base( filePath ) {
   this.disk = new DiskIO();
   this.volumeInfo = new FlexInfo();
  }

  /// <summary>
  /// The new reader is given the same image array.
  /// </summary>
  public static implicit operator CoCoOs9( CoCoFlex flex ) {
   return new CoCoOs9{FileBuf = flex.FileBuf};
  }

  public byte[] ReadBinary( string fileName ) {
   this.CheckDisk();
   this.OpenFile( fileName );

   byte[] buf = new byte[fileInfo.Bytes];
   // Set after OpenFile, because the directory walk inside it leaves the directory callback on the
   // shared cursor.
   this.disk.CallBack = this.NextSectorForRead;
   for( int n = 0; n < fileInfo.Bytes; n++ ) {
    buf[n] = disk.Current;
    // Bytes is Sectors*252, so the last byte sits at position 255 of the final sector; stepping
    // past it would follow that sector's link.
    if( n < fileInfo.Bytes-1 ) disk.Next();
   }
   return buf;
  }

  private void OpenFile( string fileName ) {
   fileInfo = this._Cat( fileName );
   if( fileInfo == null )
    throw new D77Library.D77Exception( string.Format( Msg.FileNotFound, fileName ) );
   // Reset here because the directory walk in _Cat used the same hop counter.
   this.chainSectors = 0;
   disk.Track = fileInfo.StartTrack;
   disk.Sector = fileInfo.StartSector;
   // File data starts at byte 4, after the two link bytes and two further header bytes.
   disk.Position = 4;
   this.DiskReadFlex( ref this.disk );
  }

  public FileInfo[] Cat( string fileName ) {
   FileInfo[] catInfo = new FileInfo[0];
   string file = this.RegexCnv( fileName );
   foreach( FileInfo info in this.Cat() )
    if( Regex.IsMatch( info.FileName, file ) ) {
     Array.Resize( ref catInfo, catInfo.Length + 1 );
     catInfo[catInfo.Length-1] = info;
    }
   return catInfo;
  }

  public FileInfo[] Cat() {
   this.CheckDisk();
   FileInfo[] catInfo = new FileInfo[0];
   int count = 0;

   this.chainSectors = 0;
   this.disk.Track = 0;
   this.disk.Sector = 5;
   this.disk.Position = 0x10;
   this.DiskReadFlex( ref this.disk );
   this.disk.CallBack = this.NextDirSector;

   // A zero first byte ends the list, which is also what the cleared buffer gives once the chain
   // ends. Entries starting with 0xFF are passed over.
   while( this.disk.Current != 0x00 ) {
    if( !this.disk.Current.Equals(0xff) ) {
     Array.Resize( ref catInfo, ++count );
     catInfo[count-1] = new FileInfo();
     catInfo[count-1].FileName = this.GetFileName( this.disk ) + "." + this.GetExtension( this.disk );
     catInfo[count-1].Protect = this.disk.GetVal(0x0b);
     catInfo[count-1].StartTrack = this.disk.GetVal(0x0d);
     catInfo[count-1].StartSector = this.disk.GetVal(0x0e);
     catInfo[count-1].EndTrack = this.disk.GetVal(0x0f);
     catInfo[count-1].EndSector = this.disk.GetVal(0x10);
     catInfo[count-1].Sectors = this.disk.GetVal(0x11)*0x100 + this.disk.GetVal(0x12);
     // Each sector carries 252 data bytes after its 4-byte header, so 3 sectors count as 756
     // bytes.
     catInfo[count-1].Bytes = catInfo[count-1].Sectors * 252;
     catInfo[count-1].RandomFile = this.disk.GetVal(0x13);
     catInfo[count-1].CreateDate = this.GetFileDate( this.disk, 0x15 );
     catInfo[count-1].Month = this.disk.GetVal(0x15);
     catInfo[count-1].Day = this.disk.GetVal(0x16);
     catInfo[count-1].Year = this.disk.GetVal(0x17);
     catInfo[count-1].dirTrack = this.disk.Track;
     catInfo[count-1].dirSector = this.disk.Sector;
     catInfo[count-1].dirPosition = this.disk.Position;
    }
    // Entries are 24 bytes long starting at 0x10, so ten fit exactly. The tenth step reaches
    // 0x100, and the callback then loads the next directory sector.
    this.disk.Foward( 0x18 );
   }

   return catInfo;
  }

  private FileInfo _Cat( string fileName ) {
   // Wildcards are refused, so one name selects at most one entry; more than one match is reported
   // as a bad descriptor.
   if( fileName.Contains("*") || fileName.Contains("?") )
    return null;
   FileInfo[] d = this.Cat( fileName );
   if( d.Length == 0 )
    return null;
   if( d.Length > 1 )
    throw new D77Library.D77Exception( string.Format( Msg.BadFileDescriptor, fileName ) );
   return d[0];
  }

  private string GetFileName( DiskIO d ) {
   byte[] b = new byte[8];
   Buffer.BlockCopy( d.Buffer, d.Position, b, 0, 8 );
   string f = System.Text.Encoding.GetEncoding("shift_jis").GetString( b ).TrimEnd( new char[]{'\0',' '} );
   // Cuts the name at an embedded null that follows the first character.
   f = (f.IndexOf('\0') > 0)? f.Substring( 0, f.IndexOf('\0') ):f;
   return f;
  }

  private string GetExtension( DiskIO d ) {
   byte[] b = new byte[3];
   Buffer.BlockCopy( d.Buffer, d.Position + 8, b, 0, 3 );
   // Only the first two extension bytes have their high bit dropped.
   b[0] &= 0x7f;
   b[1] &= 0x7f;
   return System.Text.Encoding.GetEncoding("shift_jis").GetString( b ).TrimEnd( new char[]{'\0', ' '} );
  }

  private string GetFileDate( DiskIO d, int offset ) {
   // The bytes are month, day and year. Years from 0x4C up get 19 and the rest get 20, so 03, 09,
   // 0x55 gives 1985/03/09.
   string year = (d.GetVal( offset+2 ) >= 0x4c)? "19":"20";
   year += d.GetVal(offset+2).ToString("D2");
   return string.Format( "{0}/{1}/{2}", year, d.GetVal(offset).ToString("D2"), d.GetVal(offset+1).ToString("D2") );
  }

  private void NextDirSector( DiskIO d ) {
   this.NextSectorForRead( d );
   // Directory entries start at 0x10, not at the data offset 4 that the shared routine sets.
   d.Position = 0x10;
  }

  private void NextSectorForRead( DiskIO d ) {
   d.Position = 0;
   // The walk stops on a zero link or once the hop count reaches the number of sectors in the
   // image, which bounds a chain that loops back on itself.
   if( ( d.GetVal( 0 ) != 0x00 || d.GetVal( 1 ) != 0x00 ) && ++this.chainSectors < this.FileBuf.Length / 256 ) {
    d.Track = d.GetVal( 0 );
    d.Sector = d.GetVal( 1 );
    this.DiskReadFlex( ref d );
    d.Position = 4;
   }else{
    d.Eof = true;
    // The buffer is zeroed so later reads return 0, which Cat takes as the end of the list.
    d.Clear();
   }
  }

  private void CheckDisk() {
   if( this.OSType != OS.FLEX )
    throw new System.Exception( Msg.DeviceIOError );
  }
 }
}
