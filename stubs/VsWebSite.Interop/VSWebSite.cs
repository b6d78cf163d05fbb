// Stand-in for Visual Studio's VsWebSite.Interop assembly, which no package serves. It holds the
// one interface FastFormatter tests for; the stand-in host gives web-site projects an Object that
// implements it.
namespace VsWebSite
{
    /// <summary>
    /// The automation object of a web-site project. FastFormatter only tests for this type.
    /// </summary>
    public interface VSWebSite
    {
    }
}
