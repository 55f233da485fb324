// Replaces the maker's AnimationType enum (Dravoto.CustomControls): the program only names
// Default, the one animation the replacement windows have (a fade).
namespace Dravoto.CustomControls
{
    public enum AnimationType
    {
        Default
    }
}
