/*
 * Lazily creates one shared factory, reached through Instance, that builds gradient-styled
 * buttons.
 */
namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
    using System.Drawing;
    using System.Windows.Forms;
    using UI.Controls;

    public class LocalWizardFactory
    {
        /// <summary>
        ///     Singleton
        /// </summary>
        private static LocalWizardFactory instance;

        /// <summary>
        /// Private, so Instance is the only way code outside the class can get a factory.
        /// </summary>
        private LocalWizardFactory()
        {
        }

        /// <summary>
        ///     Create an 'Advanced' button
        /// </summary>
        public Button CreateAdvancedButton()
        {
            // Each call builds a new button fading vertically from white to light blue, shifting
            // to sky blue on hover and to grey tones when disabled.
            var button = new ColorButton
                             {
                                 GradientStyle = System.Drawing.Drawing2D.LinearGradientMode.Vertical,
                                 NormalColorA = Color.White,
                                 NormalColorB = Color.FromArgb(189, 230, 248),
                                 NormalBorderColor = Color.DarkGray,

                                 HoverColorA = Color.White,
                                 HoverColorB = Color.LightSkyBlue,
                                 HoverBorderColor = Color.DarkGray,

                                 FocusColor = Color.Black,

                                 DisableColorA = Color.White,
                                 DisableColorB = Color.LightGray,
                                 DisableForeColor = Color.DarkGray,
                                 DisableBorderColor = Color.Silver
                             };

            // Returned as the base Button type, so callers see only Button members.
            return button;
        }

        /// <summary>
        ///     Get the instance of the LocalWizardFactory Singleton
        /// </summary>
        public static LocalWizardFactory Instance
        {
            // The first read creates the factory and stores it; every later read returns that same
            // object.
            get { return instance ?? (instance = new LocalWizardFactory()); }
        }
    }
}
