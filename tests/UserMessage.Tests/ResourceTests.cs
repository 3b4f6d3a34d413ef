using Xunit;

namespace UserMessage.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void ImageAndIconGettersReturnTheEmbeddedArt()
        {
            Assert.Equal(77, ProjectImages.nobrand_77.Width);
            Assert.Equal(32, ProjectIcons.nobrand_dongle_sec.Width);
        }
    }
}
