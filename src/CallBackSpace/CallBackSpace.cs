// Imported by BaseLog.cs; nothing in it is used here.
namespace CallBackSpace
{
}
