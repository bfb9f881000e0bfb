using FenbeDor.IVUS.Client.Common;
using Xunit;

namespace FenbeDorIVUS.Tests.Client.Settings
{
    /// <summary>setting.ini rules: a missing file, section or key reads ""; a write adds or replaces.</summary>
    public class INIHelperTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own GUID folder, so tests running in parallel never share a
        /// setting.ini.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "setting.ini");

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(path), true);

        void Given(string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // "|" stands for a line break so a file fits in InlineData. A null content leaves only
            // the empty folder, with no file.
            if (content != null) File.WriteAllText(path, content.Replace("|", "\n"));
        }

        /// <summary>
        /// The last case finds the key despite its case and spaces, and only inside [Control];
        /// RateX under [App] is ignored.
        /// </summary>
        [Theory]
        [InlineData(null, "")]
        [InlineData("[Control]|RateY=2|[App]|RateX=3", "")]
        [InlineData("[App]|RateX=3|[Control]|RateY=1| rateX = 2 ", "2")]
        public void Read_gives_the_key_of_its_section_or_empty(string content, string expected)
        {
            Given(content);
            Assert.Equal(expected, INIHelper.Read("Control", "RateX", path));
        }

        [Theory]
        [InlineData(null, "[Control]|RateX=5")]
        [InlineData("[Control]|RateY=1|[App]|RateX=3", "[Control]|RateY=1|RateX=5|[App]|RateX=3")]
        [InlineData("[App]|RateX=3|[Control]|RateX=2|RateY=1", "[App]|RateX=3|[Control]|RateX=5|RateY=1")]
        [InlineData("[App]|RateX=3", "[App]|RateX=3|[Control]|RateX=5")]
        public void Write_adds_or_replaces_the_key_in_its_section(string content, string expected)
        {
            Given(content);
            INIHelper.Write("Control", "RateX", "5", path);
            // Lines are joined with "|" to compare against the same notation the cases use.
            Assert.Equal(expected, string.Join("|", File.ReadAllLines(path)));
        }
    }
}
