using System.Windows.Forms;
using DorbeVex.Client.Library.UI.ValidatorControls;
using DorbeVex.Client.Library.UI.ValidatorControls.ConcreteConditions;
using Xunit;

namespace VALSAFEN.Tests
{
    public class DorbeVexWizardTests
    {
        // 066: the wizard pages' text boxes (schedule name, search file name) check their text with
        // ValidatedTextBox; ValidationSummary.AllowNext-style checks run over the whole page.
        [Fact]
        public void ScheduleNameBoxBlocksNextUntilANameIsTyped()
        {
            using (var page = new Form())
            {
                var box = new ValidatedTextBox
                {
                    InputCondition = new SchedulerNameInputCondition(),
                    ValidatingCondition = new SchedulerNameValidateCondition()
                };
                page.Controls.Add(box);
                var summary = new ValidationSummary { ContainerControl = page };
                page.Show();

                box.Text = "   ";
                Assert.False(box.IsValid);
                Assert.False(summary.IsValid());

                box.Text = "Nightly";
                Assert.True(box.IsValid);
                Assert.True(summary.IsValid());

                box.Text = "Night/ly";
                Assert.False(box.IsValid);

                // A hidden or disabled box never holds the page back.
                box.Text = "   ";
                box.Enabled = false;
                Assert.True(summary.IsValid());
            }
        }

        // Text set into a box is cut to what its input condition still accepts.
        [Fact]
        public void InputConditionTrimsTextThatBreaksIt()
        {
            using (var page = new Form())
            {
                var box = new ValidatedTextBox { InputCondition = new LengthMaxCondition { MaxLength = 3 } };
                page.Controls.Add(box);
                page.Show();

                box.Text = "abcdef";

                Assert.Equal("abc", box.Text);
                Assert.True(box.IsValid);
            }
        }

        [Fact]
        public void ConditionRules()
        {
            var min = new LengthMinCondition { MinLength = 2 };
            Assert.False(min.IsValidString("a"));
            Assert.True(min.IsValidString("ab"));
            Assert.False(min.IsValidString(null));
            Assert.True(new LengthMinCondition().IsValidString(null));

            var max = new LengthMaxCondition { MaxLength = 2 };
            Assert.True(max.IsValidString(null));
            Assert.False(max.IsValidString("abc"));

            // Not anchored: any matching part of the text is enough.
            var regex = new RegexCondition { RegexPattern = "[0-9]+" };
            Assert.True(regex.IsValidString("ab12"));
            Assert.False(regex.IsValidString("abc"));

            Assert.True(new DigitInputCondition().IsValidChar('7'));
            Assert.False(new DigitInputCondition().IsValidChar('x'));
            Assert.True(new FilenameInputCondition().IsValidAll("*.doc"));
            Assert.False(new FilenameInputCondition().IsValidAll("a|b"));
            Assert.False(new SchedulerNameInputCondition().IsValidAll("a*b"));
        }

        // A custom error replaces the condition's own message.
        [Fact]
        public void CustomErrorIsTheMessageOfABrokenCondition()
        {
            var condition = new SchedulerNameValidateCondition { CustomError = "Type a name" };

            Assert.Equal(new[] { "Type a name" }, ToArray(condition.GetErrors("")));
            Assert.Empty(condition.GetErrors("Nightly"));
        }

        private static string[] ToArray(System.Collections.Specialized.StringCollection errors)
        {
            var result = new string[errors.Count];
            errors.CopyTo(result, 0);
            return result;
        }
    }
}
