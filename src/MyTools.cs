// Imported by BubbleTalkUI; holds no types.
namespace MyTools
{
}
