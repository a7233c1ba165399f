/*
 * Holds four independent auto-properties for a channel entry (two integers, a string and a set
 * flag), with no validation or change notification.
 */
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.Controls;
using RFIDReaderTool.Configuration.Properties;
using RFIDReaderTool.Common;
using RFIDReaderTool.Common.Model;

public class RegionChannel
{
    public int ChannelIndex
    {
        get;
        set;
    }

    public int ChannelIndexValue { get; set; }

    public string ChannelValue
    {
        get;
        set;
    }

    public bool IsSet
    {
        get;
        set;
    }

}
