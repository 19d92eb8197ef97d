/*
 * Checks start-up: the output logged during loading must contain the licence exception message
 * filled with the enterprise licence string.
 */
using System.Linq;
using Xunit;

namespace WorkflowPlugin.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_WritesTheLicenceMessageAndAddsNoCommand()
        {
            Assert.NotNull(Host.Main);
            string expected = string.Format(SuperMap.Desktop.Properties.WorkflowResources.String_LicenseException_Message,
                SuperMap.Desktop.Properties.Resources.String_LicenseAdvanceEnterpriseStanard);
            Assert.Contains(expected, Host.OutputAfterLoad);
            // No plugin command is added, so the menu bar keeps only File and View.
            Assert.Equal(new[] { "File", "View" }, Host.MenusAfterLoad);
        }
    }
}
