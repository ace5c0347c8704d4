/*
 * Six named colours, Black through White, with Black = 0.
 */
namespace SYDENOR
{
    public enum SColorEnum
    {
        Black,
        Blue,
        Green,
        Red,
        Yellow,
        White
    }
}
