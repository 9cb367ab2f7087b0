/*
 * Declares FormChanged, a void delegate type that takes no parameters.
 */
namespace SSDFresh.Pages
{
    public delegate void FormChanged();
}
