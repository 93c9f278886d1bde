/*
 * Opens the Start form and checks its instruction label against the form's resources, its
 * background image, its icon resource and its three buttons by their text.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvroFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensWithItsLabelIconAndButtons()
        {
            var resources = new ComponentResourceManager(typeof(Start));
            using (var start = new Start())
            {
                start.Show();
                Assert.NotEmpty(resources.GetString("HfInstrcLabel.Text"));
                // Single requires exactly one Label on the form, and its text must equal the
                // HfInstrcLabel resource string.
                Assert.Equal(resources.GetString("HfInstrcLabel.Text"), start.Controls.OfType<Label>().Single().Text);
                Assert.NotNull(resources.GetObject("$this.Icon"));
                Assert.NotNull(start.BackgroundImage);
                Assert.Contains(start.Controls.OfType<Button>(), b => b.Text == "Install Hotfix");
                Assert.Contains(start.Controls.OfType<Button>(), b => b.Text == "Check Customizations");
                Assert.Contains(start.Controls.OfType<Button>(), b => b.Text == "Extract Files");
            }
        }
    }
}
