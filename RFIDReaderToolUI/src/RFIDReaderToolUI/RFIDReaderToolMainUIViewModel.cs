/*
 * Declares an empty view model class with no members.
 */
namespace RFIDReaderToolUI
{
    public class RFIDReaderToolMainUIViewModel
    {



    }
}
