/*
 * String names for socket roles; ConnectGame tags its client with Game.
 */
namespace Soldevio.Core
{
    public class ScoketType
    {
        public const string Game = "game";
        public const string Chat = "chat";
    }
}
