/*
 * Applies the beta-features setting from IniFileHandler to the main window. It shows or hides the
 * beta tab, sets the AdmiFile and AdmiBot switches on App, and fills a text block that lists the
 * affected features. CheckBetaFeatures assigns App.Var_AdmiFileEnabled and App.Var_AdmiBotEnabled
 * before it calls CheckAdmiFileActivation and CheckAdmiBotActivation, because those two methods
 * read the flags to show or hide the AdmiFile tab, the AdmiBot button and popup, and their
 * help-tab rows. Each tab or button toggle fades through Animations once AppStartCompleted is
 * true, and otherwise sets IsEnabled and Visibility directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IxnoVio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Toggles the visibility of the "Beta features" tab and the beta features
        /// </summary>
        public void CheckBetaFeatures()
        {
            App.LogMessage("[CheckBetaFeatures] Beginning");
            // Cleared first so that a repeated call rebuilds the feature list instead of appending
            // to the text from an earlier call.
            tb_betafeatures_activated_features_content.Text = string.Empty;
            if (IniFileHandler.var_betafeatures_enabled)
            {
                App.LogMessage("[CheckBetaFeatures] Start enabling beta features");
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInTabVisibility(Tab_Beta_features);
                }
                else
                {
                    Tab_Beta_features.IsEnabled = true;
                    Tab_Beta_features.Visibility = Visibility.Visible;
                }

                // TryFindResource returns null when the key is missing, so the literal after ?? is
                // used. The first entry has no leading newline, and each later entry is prefixed
                // with a newline, so the list has no blank first line.
                tb_betafeatures_activated_features_content.Text += System.Windows.Application.Current.TryFindResource("BetaFeature_Line1") as string ?? "• Beta features page";
                // Auto lets this help-tab row size to its content. The disabled branch sets it to
                // 0 pixels, which hides the row without removing it.
                grid_help_Tabsinfo_Row_betafeatures.Height = GridLength.Auto;
                App.LogMessage("[CheckBetaFeatures] Enabled beta features tab");

                tb_betafeatures_activated_features_content.Text += "\n" + (System.Windows.Application.Current.TryFindResource("BetaFeature_Line2") as string ?? "• Description line in the help page");

                // These App flags decide what CheckAdmiFileActivation and CheckAdmiBotActivation
                // show, so they must be assigned before the calls at the end of this method.
                App.Var_AdmiFileEnabled = true;
                App.LogMessage("[CheckBetaFeatures] Set Var_AdmiFileEnabled to true");
                tb_betafeatures_activated_features_content.Text += "\n" + (System.Windows.Application.Current.TryFindResource("BetaFeature_Line3") as string ?? "• AdmiFile 🗂️, a simple two-pane file manager");

                App.Var_AdmiBotEnabled = true;
                App.LogMessage("[CheckBetaFeatures] Set Var_AdmiBotEnabled to true");
                tb_betafeatures_activated_features_content.Text += "\n" + (System.Windows.Application.Current.TryFindResource("BetaFeature_Line4") as string ?? "• AdmiBot 🤖, a chatbot that can adjust screen brightness and manage the PC");
                App.LogMessage("[CheckBetaFeatures] beta features enabled");
            }
            else if (!IniFileHandler.var_betafeatures_enabled)
            {
                App.LogMessage("[CheckBetaFeatures] Start disabling beta features");
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutTabVisibility(Tab_Beta_features);
                }
                else
                {
                    Tab_Beta_features.IsEnabled = false;
                    Tab_Beta_features.Visibility = Visibility.Collapsed;
                }
                grid_help_Tabsinfo_Row_betafeatures.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage("[CheckBetaFeatures] Disabled beta features tab");

                App.Var_AdmiFileEnabled = false;
                App.LogMessage("[CheckBetaFeatures] Set Var_AdmiFileEnabled to false");
                // In this branch the text block starts empty, so the list opens with a line break
                // before the AdmiFile entry. These names are not looked up in the resources.
                tb_betafeatures_activated_features_content.Text += "\n• AdmiFile";

                App.Var_AdmiBotEnabled = false;
                App.LogMessage("[CheckBetaFeatures] Set Var_AdmiBotEnabled to false");
                tb_betafeatures_activated_features_content.Text += "\n• AdmiBot";
                App.LogMessage("[CheckBetaFeatures] beta features disabled");
            }
            // Runs after either branch, once the flags are set. The AdmiBot check also refreshes
            // the AdmiBot dark mode.
            CheckAdmiFileActivation();
            CheckAdmiBotActivation();
        }
        #region AdmiBot

        /// <summary>
        /// Toggles the visibility of the AdmiBot button and popup window
        /// </summary>
        private void CheckAdmiBotActivation()
        {
            if (App.Var_AdmiBotEnabled)
            {
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInButtonVisibility(ShowAdmiBotButton);
                }
                else
                {
                    ShowAdmiBotButton.IsEnabled = true;
                    ShowAdmiBotButton.Visibility = Visibility.Visible;
                }
                App.LogMessage("[AdmiBotCheck] AdmiBot button enabled");
                // The popup is toggled directly in both branches, without the fade used for the
                // button.
                AdmiBotPopup.IsEnabled = true;
                AdmiBotPopup.Visibility = Visibility.Visible;
                App.LogMessage("[AdmiBotCheck] AdmiBot popup enabled");
                // The AdmiBot version-info row on the help tab follows the same rule: Auto height
                // when shown, 0 pixels when hidden.
                border_help_Versioninfo_Grid_Rows_AdmiBot.Height = GridLength.Auto;
                App.LogMessage("[AdmiBotCheck] AdmiBot version info at help tab enabled");
            }
            else
            {
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutButtonVisibility(ShowAdmiBotButton);
                }
                else
                {
                    ShowAdmiBotButton.IsEnabled = false;
                    ShowAdmiBotButton.Visibility = Visibility.Collapsed;
                }
                App.LogMessage("[AdmiBotCheck] AdmiBot button disabled");
                AdmiBotPopup.IsEnabled = false;
                AdmiBotPopup.Visibility = Visibility.Collapsed;
                App.LogMessage("[AdmiBotCheck] AdmiBot popup disabled");
                border_help_Versioninfo_Grid_Rows_AdmiBot.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage("[AdmiBotCheck] AdmiBot version info at help tab disabled");
            }
            // Called whether AdmiBot was enabled or disabled, after the button and popup states
            // are set.
            ToggleAdminBotDarkMode();
        }
        #endregion

        #region AdmiFile
        /// <summary>
        /// Toggles the visibility of the "AdmiFile" tab
        /// </summary>
        private void CheckAdmiFileActivation()
        {
            if (App.Var_AdmiFileEnabled)
            {
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeInTabVisibility(Tab_AdmiFile);
                }
                else
                {
                    Tab_AdmiFile.IsEnabled = true;
                    Tab_AdmiFile.Visibility = Visibility.Visible;
                }
                App.LogMessage("[AdmiFileCheck] AdmiFile tab enabled");
                // Two help-tab rows depend on AdmiFile, the tab description row and the
                // version-info row. Both get Auto height or are collapsed to 0 pixels.
                grid_help_Tabsinfo_Row_AdmiFile.Height = GridLength.Auto;
                App.LogMessage("[AdmiFileCheck] AdmiFile tab info at help tab enabled");
                border_help_Versioninfo_Grid_Rows_AdmiFile.Height = GridLength.Auto;
                App.LogMessage("[AdmiFileCheck] AdmiFile version info at help tab enabled");
            }
            else
            {
                if (AppStartCompleted)
                {
                    Animations.AnimateFadeOutTabVisibility(Tab_AdmiFile);
                }
                else
                {
                    Tab_AdmiFile.IsEnabled = false;
                    Tab_AdmiFile.Visibility = Visibility.Collapsed;
                }
                App.LogMessage("[AdmiFileCheck] AdmiFile tab disabled");
                grid_help_Tabsinfo_Row_AdmiFile.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage("[AdmiFileCheck] AdmiFile tab info at help tab disabled");
                border_help_Versioninfo_Grid_Rows_AdmiFile.Height = new GridLength(0, GridUnitType.Pixel);
                App.LogMessage("[AdmiFileCheck] AdmiFile version info at help tab disabled");
            }
        }
        #endregion

    }
}
