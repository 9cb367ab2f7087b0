// Stand-in for the maker's AbSingleInstance library, which can't be had. The real one brings the
// running instance's window to the front; this plain stand-in only lets the second start end.
namespace AbSingleInstance
{
    public static class MessageSender
    {
        public static void sendActivateToFirstInstance()
        {
        }
    }
}
