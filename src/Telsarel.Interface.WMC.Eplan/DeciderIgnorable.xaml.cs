/*
 * Shows a modal decision dialog with translated ignore and cancel captions and an icon taken from
 * embedded SVG resources. Decide returns the caller's default when EPLAN runs in quiet mode;
 * otherwise it fills title, text and icon, blocks in ShowDialog and maps the outcome: a true
 * result, set by the ignore button's handler, yields IgnorePaint, anything else yields Ignore.
 */
using System.Reflection;
using System.Windows;
using Telsarel.Interface.WMC.Presentation.Resources;
using Eplan.EplApi.Base;
using Eplan.EplApi.System;
using MahApps.Metro.Controls;
using Telsarel.Interface.WMC.GUI;

namespace Telsarel.Interface.WMC.Eplan;

/// <summary>
/// Interaktionslogik für DeciderIgnorable.xaml
/// </summary>
public partial class DeciderIgnorable : MetroWindow
{
    private readonly ExchangeDataDirectory _assemblyLoaderDummy;

    public DeciderIgnorable()
    {
        _assemblyLoaderDummy = ExchangeDataDirectory.Project;
        _assemblyLoaderDummy.ToString();

        InitializeComponent();

        ButtonIgnore.Content = Translations.Button_ignore;
        ButtonCancel.Content = Translations.Button_cancel;
        Message.FontSize = 14;
    }

    /// <summary>
    /// Makes the decision
    /// </summary>
    /// <param name="strText"></param>
    /// <param name="strTitle"></param>
    /// <param name="eDefaultDecision"></param>
    /// <param name="eIcon"></param>
    /// <returns></returns>
    public EnumDecisionReturn Decide(string strText, string strTitle, EnumDecisionReturn eDefaultDecision, EnumDecisionIcon eIcon)
    {
        // Any quiet mode other than NotActive returns the default decision without showing or
        // changing the window.
        var quitModus = new EplApplication().QuietMode;
        if (quitModus != EplApplication.QuietModes.NotActive)
        {
            return eDefaultDecision;
        }

        Title = strTitle;

        Message.Text = strText;
        SetIcon(eIcon);

        // Blocks until the window closes; only the ignore button sets a true result, so closing
        // any other way gives false or null and maps to Ignore.
        var dialogResult = ShowDialog();

        // if you cannot decide explicitly, you have the following options:
        // a) Ignore
        // b) Ignore paint
        // ... normally EnumDecisionReturn_Ignore
        return dialogResult == true
            ? EnumDecisionReturn.EnumDecisionReturn_IgnorePaint
            : EnumDecisionReturn.EnumDecisionReturn_Ignore;
    }

    private void SetIcon(EnumDecisionIcon eIcon)
    {
        var filename = string.Empty;

        // Icon values without a case leave the name empty, so the early return below keeps the
        // current icon.
        switch (eIcon)
        {
            case EnumDecisionIcon.EnumDecision_Error:
                filename = "98_verifyerror.svg";
                break;
            case EnumDecisionIcon.EnumDecision_Question:
                filename = "64_question.svg";
                break;
            case EnumDecisionIcon.EnumDecision_Warning:
                filename = "110_warning.svg";
                break;
            case EnumDecisionIcon.EnumDecision_Info:
                filename = "36_info.svg";
                break;
        }

        if (string.IsNullOrEmpty(filename))
        {
            return;
        }

        // The resource name joins the fixed prefix with the file name, e.g. a question icon loads
        // "Telsarel.Interface.WMC.Eplan.Resources.64_question.svg".
        using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Telsarel.Interface.WMC.Eplan.Resources." + filename);
        SvgIcon.StreamSource = stream;
    }

    private void ButtonIgnore_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
