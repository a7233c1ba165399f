/*
 * Gives other code access to the main window: setters for the help and how-to-video text and link,
 * and getters returning its header, content and footer grids, main tab control and several
 * buttons.
 */
using System.Windows;
using System.Windows.Controls;

namespace RFIDReaderTool.Common.Interface
{
    public interface IMainUI
    {
        void SetHowToVideoButtonText(string s);
        void SetHowToVideoLink(string s);
        void SetHelpWith123RFIDText(string s);
        void SetHelpWith123RFIDContent(UIElement uie);
        Grid GetHeaderGrid();

        Grid GetContentGrid();

        Grid GetFooterGrid();

        TabControl GetMainTabControl();

        Button GetConnectedReadersCountButton();

        Button GetFlatWindowMaximizeButton();

        Button GetFlatWindowMinimizeButton();
    }
}
