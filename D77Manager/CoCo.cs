/*
 * Holds a disk image in memory and serves 256-byte sectors from it, either by zero-based logical
 * sector or by track and one-based sector. It also probes which of two layouts the image uses.
 * DiskIO is a cursor over one loaded sector: Next and Foward hand it to a callback once the
 * position passes byte 255, so readers can stream across sectors. OSType reruns the probe on each
 * call, and the FLEX branch of the probe stores the sectors per track that track-and-sector reads
 * past track 0 need.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using OS = D77Library.OS;
using Msg = D77Library.D77Msg;

namespace D77Manager {
 public class CoCo {
  protected delegate void BufferOverFlow(DiskIO d);
  protected class DiskIO {
   public int Track;
   public int Sector;
   public int Position;
   public byte[] Buffer;
   public BufferOverFlow CallBack;
   public bool Eof;
   public byte Current{
    get{ return this.Buffer[this.Position];}
    set{ this.Buffer[this.Position] = value;}
   }
   public void Clear() {
    for( int i=0; i<256; i++ )
     this.Buffer[i] = 0;
   }
   public byte GetVal( int pos ) {
    return this.Buffer[this.Position + pos];
   }
   public void SetVal( byte val ) {
    this.Buffer[this.Position] = val;
   }
   public void SetVal( int pos, byte val ) {
    this.Buffer[this.Position + pos] = val;
   }
   public void Next() {
    // The callback must load another sector and reset Position; otherwise the next read indexes
    // past the buffer.
    if( ++this.Position > 255 )
     this.CallBack.Invoke( this );
   }
   public void Foward( int n ) {
    this.Position += n;
    if( this.Position > 255 )
     this.CallBack.Invoke( this );
   }
  }

  private byte[] fileBuf;
  private int fileSize;
  private int sectors;

  internal byte[] FileBuf {
   get{ return this.fileBuf;}
   set{ this.fileBuf = value;}
  }

  public OS OSType {
   get{
    switch(this.GetFormatType()) {
     case (byte)OS.OS9:
      return OS.OS9;
     case (byte)OS.FLEX:
      return OS.FLEX;
     default:
      return OS.UNKNOWN;
    }
   }
  }

  public CoCo() {
  }

  public CoCo( string filePath ) {
   this.Read( filePath );
  }

  public virtual void Read( string filePath ) {
   this.fileBuf = File.ReadAllBytes( filePath );
   this.fileSize = this.fileBuf.Length;
  }

  public byte[] Diskin( int sector ) {
   byte[] diskbuf = new byte[256];

   // The whole sector must fit in the image. With a 1024-byte image, sectors 0 to 3 pass and
   // sector 4 fails, since 1024 > 768.
   if( sector < 0 || (long)sector * 256 > this.fileBuf.Length - 256 )
    throw new Exception( Msg.DeviceIOError );

   Buffer.BlockCopy( this.fileBuf, sector*256, diskbuf, 0, 256 );
   return diskbuf;
  }

  public byte[] Diskin( int track, int sector ) {
   byte[] diskbuf = new byte[256];

   // With 18 sectors per track, track 1 sector 1 maps to offset 18*256 = 4608. On track 0 the
   // offset does not depend on sectors per track, so the probe can read track 0 before that value
   // is set.
   long offset = (long)track * this.sectors * 256 + ((long)sector - 1) * 256;
   if( track < 0 || sector < 1 || offset < 0 || offset > this.fileBuf.Length - 256 )
    throw new Exception( Msg.DeviceIOError );

   Buffer.BlockCopy( this.fileBuf, (int)offset, diskbuf, 0, 256 );
   return diskbuf;
  }

  protected void DiskReadOs9( ref DiskIO d ) {
   d.Buffer = this.Diskin( d.Sector );
  }

  protected void DiskReadFlex( ref DiskIO d ) {
   d.Buffer = this.Diskin( d.Track, d.Sector );
  }

  private byte GetFormatType() {
   try {
    byte[] buf;

    // first LSN
    buf = this.Diskin( 0 );
    if( 0x12 == buf[0x03] && 0x00 == buf[0x06] && 0x01 == buf[0x07] && 0xFF == buf[0x0d] && 0x00 == buf[0x11] && 0x12 == buf[0x12] )
     return (byte)OS.OS9;

    // MFD sectors
    for( int sector = 5; sector < 10; sector++ ) {
     buf = this.Diskin( 0, sector );
     if( buf[1] != sector+1 )
      return (byte)OS.UNKNOWN;
    }

    // Boot sector
    buf = this.Diskin( 0, 3 );
    for( int count = 0; count < 16; count++ )
     if( 0 != buf[count] ) return (byte)OS.UNKNOWN;
    this.sectors = buf[39];

    // Boot sector Data OK.
    return (byte)OS.FLEX;
   }catch{
    return (byte)OS.UNKNOWN;
   }
  }

  /// <summary>
  /// Turns a wildcard into an anchored pattern: '*' matches any run, '?' matches at most one
  /// character, and every other character is matched literally. For example, A?.B* becomes
  /// ^A.?\.B.*$.
  /// </summary>
  protected string RegexCnv( string wildcard ) {
   string regex = "^";
   for( int count = 0; count < wildcard.Length; count++ )
    if( wildcard[count].Equals( '*' ) )
     regex += ".*";
    else if( wildcard[count].Equals( '?' ) )
     regex += ".?";
    else
     regex += Regex.Escape( wildcard[count].ToString() );
   return regex + "$";
  }
 }
}
