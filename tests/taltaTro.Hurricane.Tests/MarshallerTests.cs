using System;
using taltaTro.Hurricane.InterOp.Marshalling;
using taltaTro.Hurricane.IO.Deployment.Marshalling;
using Xunit;

namespace taltaTro.Hurricane.Tests
{
    public class MarshallerTests
    {
        [Fact]
        public void HeaderRoundTripsAndEmptyStringCoversNoBytes()
        {
            var header = new PackageContainerHeaderMarshallDto
            {
                Size = 99, MajorVersion = 2, RevisionVersion = 7, TitleLength = 6, Title = "abc", DescriptionLength = 0
            };

            var data = Marshaller.GetData<PackageContainerHeaderMarshallDtoMap, PackageContainerHeaderMarshallDto>(header);
            var copy = Marshaller.GetInstance<PackageContainerHeaderMarshallDtoMap, PackageContainerHeaderMarshallDto>(data, 0);

            // long, five ints, 6 title bytes, int, no description bytes, long
            Assert.Equal(8 + 5 * 4 + 6 + 4 + 0 + 8, data.Length);
            Assert.Equal(99, BitConverter.ToInt64(data, 0));
            Assert.Equal("abc", copy.Title);
            Assert.Equal(string.Empty, copy.Description);
            Assert.Equal(7, copy.RevisionVersion);
        }

        [Fact]
        public void TaskDataIsWrittenButSkippedOnRead()
        {
            var task = new PackageTaskHeaderMarshallDto { IsCompressed = true, Operation = 3, DataLength = 2, Data = new byte[] { 5, 6 } };

            var data = Marshaller.GetData<PackageTaskHeaderMarshallDtoMap, PackageTaskHeaderMarshallDto>(task);
            var copy = Marshaller.GetInstance<PackageTaskHeaderMarshallDtoMap, PackageTaskHeaderMarshallDto>(data, 0);

            Assert.Equal(new byte[] { 5, 6 }, new[] { data[data.Length - 2], data[data.Length - 1] });
            Assert.True(copy.IsCompressed);
            Assert.Equal(3, copy.Operation);
            Assert.Null(copy.Data);
        }
    }
}
