using Matrix.Common;
using Xunit;

namespace Matrix.Tests.Common
{
    public sealed class TranslatorTests
    {
        [Fact]
        public void TextComesBackWithItsPlaceholdersFilled()
        {
            Assert.Equal("Step 2 of 11.", "Step %1 of %2.".Translate(10750, "2", "11"));
            Assert.Equal("Unit 10 (Access Denied)", "%1 (Access Denied)".Translate("Unit 10"));
            Assert.Equal("Configuration Tool", TranslatorExtensions.Translate("Configuration Tool", 6132));
        }

        [Fact]
        public void TenthPlaceholderIsNotTakenForTheFirst()
        {
            var args = new[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j" };

            Assert.Equal("a j", "%1 %10".Translate(0, args));
        }
    }
}
