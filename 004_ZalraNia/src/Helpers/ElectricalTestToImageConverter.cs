/*
 * Turns an ElectricalTest's Type into a resource key of the form "<name>Image" and looks it up
 * with TryFindResource on the application's first window. It returns null if the value is not a
 * test or no resource has that key.
 */
using System;
using System.Windows.Data;
using ZalraNia.Model.Structure;
using System.Windows;

namespace ZalraNia.Helpers
{
   public class ElectricalTestToImageConverter:System.Windows.Data.IValueConverter
    {
        #region to x#resource lookup


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            var test = value as ElectricalTest;

            if (test!=null)
            {
                string converted = "";

                // Examples: "hv" becomes HVImage; "visualinspection" becomes VisualImage; by
                // default the first letter is uppercased and the rest lowercased, so "RPE" becomes
                // RpeImage.
                switch (test.Type.ToUpper())
                {
                    case "HV":
                    case "RCD":
                    case "IEC":
                        converted = test.Type.ToUpper();
                        break;
                    case "ICLAMP":
                        // Only the first two letters are uppercased and the rest keep their
                        // original case, so "iclamp" becomes IClampImage.
                        converted = new string(test.Type.Substring(0, 2).ToUpper().ToCharArray())
                            + test.Type.Substring(2);
                        break;
                    case "VISUALINSPECTION":
                        converted = "Visual";
                        break;
                    default:
                        converted = new string(test.Type.Substring(0, 1).ToUpper().ToCharArray())
                            + test.Type.Substring(1).ToLower();
                        break;
                }
                return System.Windows.Application.Current.Windows[0].TryFindResource(converted + "Image");
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
