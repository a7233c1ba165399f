/*
 * Chooses the WPF template for a property grid row from its Parameter. A special attribute ID
 * comes first, then the ENUM, FLAG and RANGE data types, and a label template covers everything
 * else. Templates are looked up by key from the container's resources on every call.
 */
using System.Windows;
using System.Windows.Controls;
using RFIDReaderTool.ConfigSettings.Models;

namespace RFIDReaderTool.ConfigSettings.ViewModels
{
    public class PropertyGridTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ParamComboboxTemplate { get; set; }
		public DataTemplate ParamCheckboxTemplate { get; set; }
		public DataTemplate ParamLabelTemplate { get; set; }
		public DataTemplate ParamRangeTemplate { get; set; }
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
            // FindResource needs a FrameworkElement. It searches the element tree and the
            // application resources, and throws if the key is not found.
            FrameworkElement window = container as FrameworkElement;
            if (item == null)
			{
				return null;
			}
	    	if (window != null)
			{
			    Parameter param = item as Parameter ;
			    if (param != null)
				{
                    // Attribute 1509 gets its own combobox template before the data type is looked
                    // at.
                    if (param.AttribID == 1509)
                    {
                        ParamComboboxTemplate = window.FindResource("gridLinkProfileComboboxTemplate") as DataTemplate;
                        return ParamComboboxTemplate;
                    }

                    if (param.AttribDataType == "ENUM")
				    {
					    ParamComboboxTemplate = window.FindResource("gridComboboxTemplate") as DataTemplate;
					    return ParamComboboxTemplate;
					}

					if (param.AttribDataType == "FLAG")
					{
					    ParamCheckboxTemplate = window.FindResource("gridCheckboxTemplate") as DataTemplate;
						return ParamCheckboxTemplate;
					}

					if (param.AttribDataType == "RANGE")
					{
					    ParamRangeTemplate = window.FindResource("gridRangeTemplate") as DataTemplate;
						return ParamRangeTemplate;
					}
                    
                    // Any data type other than ENUM, FLAG or RANGE is shown as a read-only label.
                    ParamLabelTemplate = window.FindResource("gridLabelTemplate") as DataTemplate;
					return ParamLabelTemplate;
				}
			}
			// Items that are not a Parameter, or containers that are not a FrameworkElement, get
			// null and so the default template.
			return null;
		}
    }
}
