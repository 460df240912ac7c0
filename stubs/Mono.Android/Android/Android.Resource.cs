// Stand-in for Mono.Android's Android.Resource (Android is not available here): the framework resource ids the code uses.
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Text1 = 16908308;
        }

        public sealed partial class Attribute
        {
            public const int SelectableItemBackground = 16843534;
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
            public const int StateEnabled = 16842910;
            public const int StateSelected = 16842913;
            public const int ColorAccent = 16843829;
        }

        public sealed partial class Color
        {
            public const int Transparent = 17170445;
            public const int White = 17170443;
            public const int Black = 17170444;
        }

        public sealed partial class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}
