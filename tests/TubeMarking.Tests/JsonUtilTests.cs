/*
 * Round-trips a Paragraph through JsonUtil to check that the ignore-null writer omits null members
 * without losing them on reading, and that malformed text gives null.
 */
using TubeMarking.Models;
using Utils;
using Xunit;

namespace TubeMarking.Tests
{
    public class JsonUtilTests
    {
        [Fact]
        public void IgnoreNull_LeavesANullMemberOut_AndItReadsBackAsNull()
        {
            Paragraph paragraph = new Paragraph() { Length = null, CharSpacing = 4, RepeatCount = 3 };
            paragraph.Rows.Add(new Row() { Text = "A1" });

            string json = JsonUtil.ToJsonString_IgnoreNull(paragraph);
            Paragraph read = JsonUtil.Deserialize<Paragraph>(json);

            // Length is missing from the text and still reads back as null, because nothing in the
            // JSON sets it.
            Assert.DoesNotContain("Length", json);
            Assert.Null(read.Length);
            Assert.Equal(4, read.CharSpacing);
            Assert.Equal(3, read.RepeatCount);
            Assert.Equal("A1", Assert.Single(read.Rows).Text);
        }

        [Fact]
        public void Deserialize_ReturnsDefaultForTextThatIsNotJson()
        {
            Assert.Null(JsonUtil.Deserialize<Paragraph>("{ not json"));
        }
    }
}
