/*
 * Exposes the Community Toolkit's XCT.Init call as an instance method.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
    using Xamarin.CommunityToolkit.Helpers;
    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
