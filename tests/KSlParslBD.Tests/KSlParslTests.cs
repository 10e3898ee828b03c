using System.Runtime.InteropServices;
using Xunit;

namespace KSlParslBD.Tests
{
    public class KSlParslTests
    {
        [Fact]
        public void LlamadaAntesDeSetAppserverEsCOMException()
        {
            var kSlParsl = new KSlParsl();
            object dataOut;
            Assert.Throws<COMException>(() => kSlParsl.Generic(new object[] { "x" }, out dataOut));
        }
    }
}
