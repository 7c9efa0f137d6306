using Common;
using Xunit;

namespace D77Tests
{
    public class DOSLibraryTests
    {
        [Fact]
        public void EncodeRoundTripsShiftJis()
        {
            Assert.Equal("ABC", Encode.Bin2Str(Encode.Str2Bin("ABC", Encode.Encoding.SJIS), Encode.Encoding.SJIS));
        }
    }
}
