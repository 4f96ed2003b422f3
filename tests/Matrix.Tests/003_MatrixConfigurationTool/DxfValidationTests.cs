using System;
using System.IO;
using System.Linq;
using Matrix.ConfigurationTool.Validations;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    public sealed class DxfValidationTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "DxfValidationTests-" + Guid.NewGuid());

        public DxfValidationTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        // The DXF pairs, group code and value, are given on one line, one space between each.
        private int[] Validate(string dxf)
        {
            var path = Path.Combine(directory, "plan.dxf");
            File.WriteAllText(path, dxf.Replace(' ', '\n'));
            return new Document(path).ValidateDXFDoc().Keys.ToArray();
        }

        [Fact]
        public void AFlatPlanOfASupportedVersionIsValid()
        {
            Assert.Empty(Validate("0 SECTION 2 HEADER 9 $ACADVER 1 AC1027 0 ENDSEC 0 SECTION 2 ENTITIES 0 LWPOLYLINE 70 1 10 0 20 0 0 ENDSEC 0 EOF"));
        }

        // 1: a version past AC1027; 2: a 3D polyline (flag 8 or 16, in a block too) or one off the plane's axis.
        [Theory]
        [InlineData("0 SECTION 2 HEADER 9 $ACADVER 1 AC1032 0 ENDSEC 0 EOF", 1)]
        [InlineData("0 SECTION 2 BLOCKS 0 BLOCK 2 B1 0 POLYLINE 70 16 0 SEQEND 0 ENDBLK 0 ENDSEC 0 EOF", 2)]
        [InlineData("0 SECTION 2 ENTITIES 0 LWPOLYLINE 70 0 210 1 0 ENDSEC 0 EOF", 2)]
        public void AnUnsupportedVersionOrA3DPolylineIsReported(string dxf, int message)
        {
            Assert.Equal(new[] { message }, Validate(dxf));
        }
    }
}
