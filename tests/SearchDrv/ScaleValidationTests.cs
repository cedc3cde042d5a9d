/*
 * Checks Scale's static validators at their bounds: COM1 to COM255 in upper case only, and four
 * dotted octets with a port from 1 to 65535. Null is invalid for both. It also checks that the
 * error indexer validates only Interface.
 */
using System;
using SearchDrv;
using Xunit;

namespace Tests.SearchDrv
{
    public class ScaleValidationTests
    {
        [Theory]
        [InlineData("COM1", true)]
        [InlineData("COM255", true)]
        [InlineData("COM0", false)]
        [InlineData("COM256", false)]
        [InlineData("com1", false)]
        [InlineData(null, false)]
        public void ComNames(string name, bool valid)
        {
            Assert.Equal(valid, Scale.ComValid(name));
        }

        [Theory]
        [InlineData("192.168.0.10:65535", true)]
        [InlineData("192.168.0.10:0", false)]
        [InlineData("192.168.0.10:65536", false)]
        [InlineData("192.168.0:80", false)]
        [InlineData(null, false)]
        public void IpAddresses(string address, bool valid)
        {
            Assert.Equal(valid, Scale.IpValid(address));
        }

        [Fact]
        public void OnlyInterfaceIsValidated()
        {
            // The indexer gives null for a valid interface and the message for an invalid one. Any
            // other column name throws ArgumentException instead of giving null.
            Assert.Null(new Scale("COM1", "", false, null, false, 0)["Interface"]);
            Scale bad = new Scale("COM0", "", false, null, false, 0);

            Assert.Equal("Некорректное значение", bad["Interface"]);
            Assert.Throws<ArgumentException>(() => bad["Description"]);
        }
    }
}
