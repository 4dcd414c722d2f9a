/*
 * Keeps a Font Awesome solid glyph code as a string constant.
 */
namespace FontAwesome
{
    public static class FontAwesomeSolid
    {
        public const string RightFromBracket = "\uf2f5";
    }
}
