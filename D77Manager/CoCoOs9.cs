/*
 * Reads OS-9-layout images: the identification sector at logical sector 0, the directory tree and
 * file contents. Dir() starts from the root descriptor sector named in sector 0 and walks
 * directories depth-first through GetFdSector and GetDir. These read each entry's descriptor
 * sector for attributes, sizes, dates and its list of contiguous segments. The filtered Dir
 * matches path and name patterns against that flat list. ReadBinary opens the single exact match
 * and streams its bytes segment by segment, while the segment and sector fields keep the cursor's
 * place between callback calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using OS = D77Library.OS;
using Msg = D77Library.D77Msg;

namespace D77Manager {
 public class CoCoOs9 : CoCo {
  public class Os9Info {
   public int Sectors;
   public int SectorsPerTrack;
   public int AllocationMapBytes;
   public int SectorsPerCluster;
   public int RootFdSector;
   public int OwnerId;
   public int DiskAttribute;
   public int DiskId;
   public int DiskFormat;
   public int BootStartSector;
   public int BootFileSize;
   public string FormatDate;
   public string DiskName;
  }

  public class FileInfo {
   public byte Attribute;
   public int OwnerId;
   public string FileName;
   public string Path;
   public int Segments;
   public int AllocateFileSize;
   public int FileSize;
   public string CreateDate;
   public string UpdateDate;
   public int FdSector;
   public int DirSector;
   public int DirPosition;
   public int[] StartSector;
   public int[] Sectors;
  }

  private DiskIO disk;
  private FileInfo fileInfo;
  private Os9Info volumeInfo;
  /// <summary>
  /// Index into fileInfo's segment arrays, and the sector offset inside that segment, for the file
  /// being read; OpenFile sets them and NextSectorForRead advances them.
  /// </summary>
  private int segment;
  private int sector;
  private int count;
  /// <summary>
  /// Descriptor sectors of the directories currently being expanded. A directory whose sector is
  /// already here is listed but not entered again, which stops loops through links back to an
  /// ancestor.
  /// </summary>
  private HashSet<int> openDirs = new HashSet<int>();

  public Os9Info VolumeInfo {
   get{
    int n;
    this.CheckDisk();
    DiskIO disk = new DiskIO();
    disk.Sector = 0;
    disk.Position = 0;
    this.DiskReadOs9( ref disk );
    byte[] logSecBuf = disk.Buffer;

    // Multi-byte fields are stored high byte first, so bytes 00 01 40 give 320.
    this.volumeInfo.Sectors = logSecBuf[0]*0x10000 + logSecBuf[1]*0x100 + logSecBuf[2];
    this.volumeInfo.SectorsPerTrack = logSecBuf[3];
    this.volumeInfo.AllocationMapBytes = logSecBuf[4]*0x100 + logSecBuf[5];
    this.volumeInfo.SectorsPerCluster = logSecBuf[6]*0x100 + logSecBuf[7];
    this.volumeInfo.RootFdSector = logSecBuf[8]*0x10000 + logSecBuf[9]*0x100 + logSecBuf[10];
    this.volumeInfo.OwnerId = logSecBuf[11]*0x100 + logSecBuf[12];
    this.volumeInfo.DiskAttribute = logSecBuf[13];
    this.volumeInfo.DiskId = logSecBuf[14]*0x100 + logSecBuf[15];
    this.volumeInfo.DiskFormat = logSecBuf[16];
    this.volumeInfo.BootStartSector = logSecBuf[21]*0x10000 + logSecBuf[22]*0x100 + logSecBuf[23];
    this.volumeInfo.BootFileSize = logSecBuf[24]*0x100 + logSecBuf[25];

    // Offset 26 is not the creation-date offset, so this date also includes hour and minute, taken
    // from bytes 26 to 30.
    this.volumeInfo.FormatDate = this.GetFileDate( disk, 26 );

    n = 31;
    string volumeName = "";
    // Each byte loses its high bit, and the byte that had it set is the last one: 'D','A','T'|0x80
    // yields DAT.
    do
     volumeName += ((char)(logSecBuf[n] & 0x7f)).ToString();
    while( ( logSecBuf[n++] & 0x80 ) == 0 );
    this.volumeInfo.DiskName = volumeName;

    return this.volumeInfo;
   }
  }

  public CoCoOs9() {
   this.disk = new DiskIO();
   this.volumeInfo = new Os9Info();
  }

  public CoCoOs9( string filePath ) : base( filePath ) {
   this.disk = new DiskIO();
   this.volumeInfo = new Os9Info();
  }

  /// <summary>
  /// The FLEX reader is given the same image array.
  /// </summary>
  public static implicit operator CoCoFlex( CoCoOs9 os9 ) {
   return new CoCoFlex{FileBuf = os9.FileBuf};
  }

  public byte[] ReadBinary( string fileName ) {
   this.CheckDisk();
   this.CheckPath( fileName );
   this.OpenFile( fileName );

   // Set after OpenFile, because its lookup walks the tree on the same cursor.
   this.disk.CallBack = this.NextSectorForRead;
   byte[] buf = new byte[fileInfo.FileSize];
   for( int n = 0; n < fileInfo.FileSize; n++ ) {
    buf[n] = disk.Current;
    // Skipping Next after the last byte keeps the segment index in range. Since FileSize is at
    // most the allocated bytes, 512 bytes in two allocated sectors cross one boundary, and no
    // third sector is sought.
    if( n < fileInfo.FileSize-1 ) disk.Next();
   }
   return buf;
  }

  private void OpenFile( string fileName ) {
   this.fileInfo = this._Dir( fileName );
   this.segment = 0;
   this.sector = 0;

   if( fileInfo == null )
    throw new Exception( string.Format( Msg.FileNotFound, fileName ) );
   // The code treats attribute bit 0x80 as marking a directory, and directories cannot be read as
   // files.
   if( (fileInfo.Attribute & 0x80) != 0 )
    throw new Exception( string.Format( Msg.BadFileMode, fileName ) );
   // Bounding the size by the allocated segments is what NextSectorForRead relies on.
   if( fileInfo.FileSize < 0 || fileInfo.FileSize > fileInfo.AllocateFileSize )
    throw new Exception( string.Format( Msg.BadFileDescriptor, fileName ) );

   disk.Sector = fileInfo.StartSector[0];
   disk.Position = 0;
   this.DiskReadOs9( ref this.disk );
   this.count = fileInfo.FileSize;
  }

  public FileInfo[] Dir( string fileName ) {
   // Mode -1 keeps files and directories alike and does not descend into subdirectories.
   return this.Dir( fileName, -1, false );
  }

  public FileInfo[] Dir( string fileName, int mode, bool getSubDir ) {
   FileInfo[] dirInfo = new FileInfo[0];

   string u_path, f_name;
   // Without a slash the name is matched in any directory. Otherwise, the part up to the last
   // slash must match the entry's Path exactly, so /CMDS/DIR gives ^/CMDS/$ and ^DIR$, compared
   // case-insensitively.
   if( !fileName.Contains("/") ) {
    u_path = "^.*$";
    f_name = this.RegexCnv( fileName );
   }else{
    u_path = this.RegexCnv( fileName.Substring(0, fileName.LastIndexOf('/')+1) );
    f_name = this.RegexCnv( fileName.Substring( fileName.LastIndexOf('/')+1 ) );
   }

   foreach( FileInfo info in this.Dir() ) {
    if( Regex.IsMatch( info.Path, u_path, RegexOptions.IgnoreCase ) && Regex.IsMatch( info.FileName, f_name, RegexOptions.IgnoreCase ) ) {
     // Mode 0 keeps entries without bit 0x80, mode 1 keeps only those with it, and any other mode
     // keeps all. A Path and name pair already collected is not added twice.
     if( ( mode == 0 && ( info.Attribute & 0x80 ) == 0 || mode == 1 && ( info.Attribute & 0x80 ) != 0 || (mode != 0 && mode != 1) )
      && !Array.Exists( dirInfo, d => d.Path == info.Path && d.FileName == info.FileName ) ) {
      Array.Resize( ref dirInfo, dirInfo.Length + 1 );
      dirInfo[dirInfo.Length-1] = info;
     }
     if( (info.Attribute & 0x80) != 0 & getSubDir ) {
      FileInfo[] subDirInfo = this.Dir(info.Path+info.FileName+"/*",mode,true);
      for( int n=0; n<subDirInfo.Length; n++ ) {
       if( Array.Exists( dirInfo, d => d.Path == subDirInfo[n].Path && d.FileName == subDirInfo[n].FileName ) )
        continue;
       Array.Resize( ref dirInfo, dirInfo.Length + 1 );
       dirInfo[dirInfo.Length-1] = subDirInfo[n];
      }
     }
    }
   }
   return dirInfo;
  }

  public FileInfo[] Dir() {
   int count, start, sectors;

   this.CheckDisk();

   // VolumeInfo is read first because its getter refreshes volumeInfo, whose RootFdSector the
   // following lines use.
   this.disk.Sector = this.VolumeInfo.RootFdSector;
   this.disk.Position = 0;
   this.DiskReadOs9( ref this.disk );

   FileInfo[] dirInfo = new FileInfo[1];
   this.openDirs.Clear();
   // The root is put on the path before its entries are walked, so a directory pointing back to it
   // is not entered.
   this.openDirs.Add( this.volumeInfo.RootFdSector );
   FileInfo[] subDirInfo = this.GetFdSector( this.volumeInfo.RootFdSector, "/" );

   dirInfo[0] = new FileInfo();
   dirInfo[0].FileName = "";
   dirInfo[0].Path = "/";
   dirInfo[0].FdSector = this.volumeInfo.RootFdSector;
   dirInfo[0].DirSector = 0;
   dirInfo[0].DirPosition = 0;
   // The root record comes from its own descriptor: attribute at 0, owner at 1 and 2, segment
   // count at 8, size at 9 to 12, UpdateDate at 3 and CreateDate at 0x0D.
   dirInfo[0].Attribute = this.disk.GetVal( 0x00 );
   dirInfo[0].OwnerId = this.disk.GetVal( 0x01 )*0x100 + this.disk.GetVal( 0x02 );
   dirInfo[0].Segments = this.disk.GetVal( 0x08 );
   dirInfo[0].FileSize = this.disk.GetVal( 0x09 )*0x1000000 + this.disk.GetVal( 0x0a )*0x10000 + this.disk.GetVal( 0x0b )*0x100 + this.disk.GetVal( 0x0c );
   dirInfo[0].CreateDate = this.GetFileDate( this.disk, 0x0d );
   dirInfo[0].UpdateDate = this.GetFileDate( this.disk, 0x03 );
   dirInfo[0].AllocateFileSize = 0;

   this.disk.Position = 0x10;
   // Segment entries are 5 bytes from 0x10, holding a 3-byte start sector and a 2-byte count, and
   // a zero count ends the list. For example, 00 01 20 00 04 means four sectors starting at sector
   // 288.
   start = this.disk.GetVal(0x00)*0x10000 + this.disk.GetVal(0x01)*0x100 + this.disk.GetVal(0x02);
   sectors = this.disk.GetVal(0x03)*0x100 + this.disk.GetVal(0x04);
   count = 0;
   while( sectors != 0 ) {
    Array.Resize( ref dirInfo[0].StartSector, count + 1 );
    Array.Resize( ref dirInfo[0].Sectors, count + 1 );
    dirInfo[0].StartSector[count] = start;
    dirInfo[0].Sectors[count] = sectors;
    dirInfo[0].AllocateFileSize += sectors*256;
    count++;
    this.disk.Foward( 0x05 );
    start = this.disk.GetVal(0x00)*0x10000 + this.disk.GetVal(0x01)*0x100 + this.disk.GetVal(0x02);
    sectors = this.disk.GetVal(0x03)*0x100 + this.disk.GetVal(0x04);
   }

   // The root record comes first, followed by the tree in depth-first order.
   count = dirInfo.Length;
   Array.Resize( ref dirInfo, count+subDirInfo.Length );
   Array.Copy( subDirInfo, 0, dirInfo, count, subDirInfo.Length );

   return dirInfo;
  }

  private FileInfo _Dir( string fileName ) {
   // Wildcards are refused so one name selects at most one entry; more than one match is reported
   // as a bad descriptor.
   if( fileName.Contains("*") || fileName.Contains("?") )
    return null;
   FileInfo[] d = this.Dir( fileName );
   if( d.Length == 0 )
    return null;
   if( d.Length > 1 )
    throw new Exception( string.Format( Msg.BadFileDescriptor, fileName ) );
   return d[0];
  }

  private FileInfo[] GetFdSector( int fdsec, string path ) {
   FileInfo[] baseInfo = new FileInfo[0];
   int count, start, sectors, size;
   FileInfo[] p;
   bool isFirstSegment = true;

   DiskIO dataSec = new DiskIO();
   dataSec.Sector = fdsec;
   dataSec.Position = 0;
   this.DiskReadOs9( ref dataSec );

   // The descriptor's 4-byte size, stored high byte first, limits how many directory entries are
   // read.
   dataSec.Position = 9;
   size = dataSec.GetVal(0)*0x1000000 + dataSec.GetVal(1)*0x10000 + dataSec.GetVal(2)*0x100 + dataSec.GetVal(3);

   dataSec.Position = 0x10;
   start = dataSec.GetVal(0x00)*0x10000 + dataSec.GetVal(0x01)*0x100 + dataSec.GetVal(0x02);
   sectors = dataSec.GetVal(0x03)*0x100 + dataSec.GetVal(0x04);
   do {
    // Only the first segment starts with the two entries that GetDir skips. Size drops by each
    // segment's byte length, so later segments see only what remains.
    p = this.GetDir( start, sectors, size, path, isFirstSegment );
    count = baseInfo.Length;
    Array.Resize( ref baseInfo, count + p.Length );
    Array.Copy( p, 0, baseInfo, count, p.Length );
    size -= sectors*0x100;
    dataSec.Foward( 0x05 );
    start = dataSec.GetVal(0x00)*0x10000 + dataSec.GetVal(0x01)*0x100 + dataSec.GetVal(0x02);
    sectors = dataSec.GetVal(0x03)*0x100 + dataSec.GetVal(0x04);
    isFirstSegment = false;
   }while( sectors > 0 );
   return baseInfo;
  }

  private FileInfo[] GetDir( int start, int sectors, int size, string path, bool isFirstSegment ) {
   FileInfo[] baseInfo = new FileInfo[0];
   int count = 0;
   int dirs = 0;

   DiskIO dirSec = new DiskIO();
   DiskIO sizSec = new DiskIO();

   dirSec.Sector = start;
   // In the first segment, the first two 32-byte entries, bytes 0 to 0x3F, are skipped.
   dirSec.Position = (isFirstSegment)? 0x40:0;
   this.DiskReadOs9( ref dirSec );
   // A segment is contiguous, so crossing a sector boundary simply loads the next logical sector.
   dirSec.CallBack = this.NextSector;

   // Entries are 32 bytes, 8 per sector, and both the segment length and the remaining size bound
   // the loop. A first segment of 4 sectors with size 0x100 stops after 6 entries: the sectors
   // would allow 30, but 6*32 reaches 0xC0.
   while( dirs < sectors*8-((isFirstSegment)? 2:0) && dirs*0x20 < size-((isFirstSegment)? 0x40:0) ) {
    // Entries starting with 0 or 0xE5 are passed over.
    if( !dirSec.Current.Equals(0x00) ) {
     if( !dirSec.Current.Equals(0xe5) ) {
      Array.Resize( ref baseInfo, ++count );
      baseInfo[count-1] = new FileInfo();
      baseInfo[count-1].FileName = this.GetFileName( dirSec );
      baseInfo[count-1].Path = path;
      // The entry's last three bytes give its descriptor sector.
      baseInfo[count-1].FdSector = dirSec.GetVal(0x1d)*0x10000 + dirSec.GetVal(0x1e)*0x100 + dirSec.GetVal(0x1f);
      baseInfo[count-1].DirSector = dirSec.Sector;
      baseInfo[count-1].DirPosition = dirSec.Position;

      sizSec.Sector = baseInfo[count-1].FdSector;
      sizSec.Position = 0;
      this.DiskReadOs9( ref sizSec );

      baseInfo[count-1].Attribute = sizSec.GetVal(0x00);
      baseInfo[count-1].OwnerId = sizSec.GetVal(0x01)*0x100 + sizSec.GetVal(0x02);
      baseInfo[count-1].Segments = sizSec.GetVal(0x08);
      baseInfo[count-1].FileSize = sizSec.GetVal(0x09)*0x1000000 + sizSec.GetVal(0x0a)*0x10000 + sizSec.GetVal(0x0b)*0x100 + sizSec.GetVal(0x0c);
      baseInfo[count-1].CreateDate = this.GetFileDate( sizSec, 0x0d );
      baseInfo[count-1].UpdateDate = this.GetFileDate( sizSec, 0x03 );
      baseInfo[count-1].AllocateFileSize = 0;

      int n = 0;
      sizSec.Position = 0x10;
      int s_sec = sizSec.GetVal(0x00)*0x10000 + sizSec.GetVal(0x01)*0x100 + sizSec.GetVal(0x02);
      int sec = sizSec.GetVal(0x03)*0x100 + sizSec.GetVal(0x04);
      // The first segment is recorded even if its count is zero; after that, a zero count ends the
      // list.
      do {
       Array.Resize( ref baseInfo[count-1].StartSector, ++n );
       Array.Resize( ref baseInfo[count-1].Sectors, n );
       baseInfo[count-1].StartSector[n-1] = s_sec;
       baseInfo[count-1].Sectors[n-1] = sec;
       baseInfo[count-1].AllocateFileSize += sec*256;
       sizSec.Foward( 0x05 );
       s_sec = sizSec.GetVal(0x00)*0x10000 + sizSec.GetVal(0x01)*0x100 + sizSec.GetVal(0x02);
       sec = sizSec.GetVal(0x03)*0x100 + sizSec.GetVal(0x04);
      }while( sec > 0 );

      // Add returns false for a sector already on the recursion path, so such a directory is
      // listed but not expanded. Removing it afterwards lets the same directory be expanded under
      // another path.
      if( (baseInfo[count-1].Attribute & 0x80) != 0 && this.openDirs.Add( baseInfo[count-1].FdSector ) ) {
       int subFdSector = baseInfo[count-1].FdSector;
       FileInfo[] s = this.GetFdSector( subFdSector, path+baseInfo[count-1].FileName+"/" );
       this.openDirs.Remove( subFdSector );
       // The subdirectory's entries go right after its own record, giving depth-first order, and
       // count moves to the new end so later entries follow them.
       Array.Resize( ref baseInfo, count + s.Length );
       Array.Copy( s, 0, baseInfo, count, s.Length );
       count = baseInfo.Length;
      }
     }
    }
    dirSec.Foward( 0x20 );
    dirs++;
   }
   return baseInfo;
  }

  private void CheckDisk() {
   if( this.OSType != OS.OS9 )
    throw new Exception( Msg.DeviceIOError );
  }

  private string GetFileName( DiskIO d ) {
   byte[] b = new byte[29];
   byte c;

   for( int n = 0; n < 29; n++ ) {
    // Reads up to 29 bytes, each with its high bit dropped, and the first byte that had that bit
    // ends the name.
    b[n] = (byte)(( c = d.GetVal(n) ) & 0x7f );
    if( 0 != ( c & 0x80 ) )
     break;
   }

   return System.Text.Encoding.GetEncoding("shift_jis").GetString( b ).TrimEnd( new char[]{'\0',' '} );
  }

  private string GetFileDate( DiskIO d, int offset ) {
   // Year bytes from 80 up map to 19xx and lower ones to 20xx, so 85 gives 1985 and 5 gives 2005.
   string date, year = (d.GetVal(offset) >= 80)? (1900+d.GetVal(offset)).ToString("D2"):(2000+d.GetVal(offset)).ToString("D2");
   // At 0x0D only year, month and day are read, so the time is 00:00:00. Other offsets also read
   // hour and minute, so 85,4,1,9,30 gives 1985/04/01 09:30:00.
   if( offset == 0x0d )
    date = string.Format( "{0}/{1}/{2} 00:00:00", year,
     d.GetVal(offset+1).ToString("D2"), d.GetVal(offset+2).ToString("D2") );
   else
    date = string.Format( "{0}/{1}/{2} {3}:{4}:00", year,
     d.GetVal(offset+1).ToString("D2"), d.GetVal(offset+2).ToString("D2"), d.GetVal(offset+3).ToString("D2"), d.GetVal(offset+4).ToString("D2") );
   return date;
  }

  private void CheckPath( string fileName ) {
   // Names passed to ReadBinary must be absolute and must end in an entry name rather than a
   // slash.
   if( !fileName.StartsWith("/") )
    throw new Exception( string.Format( Msg.StartWithoutSeparator, "/", fileName ) );
   if( fileName.EndsWith("/") )
    throw new Exception( string.Format( Msg.BadFileDescriptor, fileName ) );
   if( fileName.Equals("/") )
    throw new Exception( string.Format( Msg.BadFileDescriptor, fileName ) );
  }

  private void NextSector( DiskIO d ) {
   d.Position = 0;
   d.Sector++;
   this.DiskReadOs9( ref d );
  }

  private void NextSectorForRead( DiskIO d ) {
   d.Position = 0;
   // Moves within the current segment until its count is used up, then jumps to the next segment's
   // start. With segments (100, 2) and (300, 1), the reads go 100, 101, 300.
   if( ++this.sector < this.fileInfo.Sectors[this.segment] )
    d.Sector++;
   else{
    this.sector = 0;
    this.segment++;
    d.Sector = this.fileInfo.StartSector[this.segment];
   }
   this.DiskReadOs9( ref d );
  }
 }
}
