// Imported by the game's files; nothing in it is used here.
namespace Assets.PeltaLor.net
{
}
