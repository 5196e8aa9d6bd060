// Stand-in for the maker's library Distrib.Model.Common (not available): the message box icons.
namespace Ralvenor.Model.Shared.Enums
{
    public enum MessageBoxIcon
    {
        Information,
        Question,
        Error
    }
}
