// Stand-in for the outside library Cocos2D: the game's own actions override its protected internal members, so the game assembly sees them.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Program")]
