using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // The maths rules the battle and the map rest on, through first-commit code.
    public class GeometryTests
    {
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + " got " + actual);
        }

        [Fact]
        public void FormationSlotsTurnWithTheCommandersDirection()
        {
            Vector3[] slots = { new Vector3(1, 0, 0), new Vector3(0, 0, -2) };
            Formation formation = new Formation(new Vector3(10, 0, 10), Vector3.forward, 3, slots);
            Near(new Vector3(11, 0, 10), formation.GetPosG(0));
            Near(new Vector3(10, 0, 8), formation.GetPosG(1));
            // More slots in use than offsets: the last offset is reused; indices are clamped.
            Near(formation.GetPosG(1), formation.GetPosG(2));
            Near(formation.GetPosG(2), formation.GetPosG(7));

            formation.SetCammanderPosAndDir(Vector3.zero, Vector3.right);
            Near(new Vector3(0, 0, -1), formation.GetPosG(0));
            Near(new Vector3(-2, 0, 0), formation.GetPosG(1));
        }

        [Fact]
        public void RectanglesOverlapOnlyWhenNoAxisSeparatesThem()
        {
            myRectagle2D a = new myRectagle2D(2, 2, Vector3.zero);
            myRectagle2D b = new myRectagle2D(2, 2, Vector3.zero);
            b.SetPosAndDir(new Vector3(1.5f, 0, 0), Vector3.forward);
            Assert.True(a.TestInterSection(b));

            b.SetPosAndDir(new Vector3(2f, 0, 0), Vector3.forward);
            Assert.True(a.TestInterSection(b));   // touching counts as overlap

            b.SetPosAndDir(new Vector3(2.5f, 0, 0), Vector3.forward);
            Assert.False(a.TestInterSection(b));

            // Turned by 45 degrees, the corner reaches sqrt(2) from its centre.
            b.SetPosAndDir(new Vector3(2.3f, 0, 0), new Vector3(1, 0, 1));
            Assert.True(a.TestInterSection(b));
        }
    }
}
