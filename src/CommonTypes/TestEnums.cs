/*
 * Declares an internal class TestEnums with only an empty public constructor.
 */
namespace Agilent.CalTest.Common.CommonTypes
{
    class TestEnums
    {
        public TestEnums()
        {
        }
    }
}
