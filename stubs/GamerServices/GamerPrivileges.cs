// Stand-in for XNA 4.0 Microsoft.Xna.Framework.GamerServices.GamerPrivileges: the local profile
// may play online sessions and trade and buy content.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowTradeContent { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
    }
}
