// The example's assembly, compared with the reference pages in example/docs.
namespace Widgets
{
    /// <summary>
    /// A widget that spins.
    /// </summary>
    public class Widget
    {
        public Widget()
        {
        }

        public int Size { get; set; }

        public void Reset()
        {
            Size = 0;
        }

        public int Spin(int turns)
        {
            return turns * Size;
        }

        public int Spin(int turns, int speed)
        {
            return turns * speed;
        }

        internal void Tune()
        {
        }
    }

    /// <summary>
    /// A gear, whose teeth are now counted in a long.
    /// </summary>
    public struct Gear
    {
        public long Teeth;
    }
}
