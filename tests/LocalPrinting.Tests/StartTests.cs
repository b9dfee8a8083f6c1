using LocalPrinting.Clients;
using System;
using Xunit;

namespace LocalPrinting.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutArgumentTheStartAsksForTheSettingsFile()
        {
            Exception error = Assert.Throws<Exception>(() => DefaultService.Main(new string[0]));
            Assert.Equal("Arguments Must Be: [property file name]", error.Message);
        }

        [Fact]
        public void InHttpModeAJobOfNoKnownKeyAnswersUnsupportedType()
        {
            Assert.Equal("Unsupported type", (string)Service.Post("no_such_job", "{}")["error"]);
        }
    }
}
