// Stand-in for MvvmCross (not served here): types the linker files name (constructors referenced,
// never run). They carry nothing.
using System;

namespace MvvmCross.Core
{
    public class MvxSettings
    {
    }

    public class MvxStringToTypeParser
    {
    }
}

namespace MvvmCross.Plugin
{
    public interface IMvxPluginConfiguration
    {
    }

    /// <summary>
    /// The argument is ignored here. The MvvmCross plugin manager keeps it to configure the plugins
    /// it loads.
    /// </summary>
    public class MvxPluginManager
    {
        public MvxPluginManager(Func<Type, IMvxPluginConfiguration> pluginConfiguration)
        {
        }
    }
}

namespace MvvmCross.Commands
{
    public class MvxCommandCollectionBuilder
    {
    }
}

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelByNameLookup
    {
    }

    public interface IMvxNameMapping
    {
    }

    public class MvxViewModelByNameLookup : IMvxViewModelByNameLookup
    {
    }

    public class MvxViewModelViewTypeFinder
    {
        public MvxViewModelViewTypeFinder(IMvxViewModelByNameLookup viewModelByNameLookup, IMvxNameMapping viewToViewModelNameMapping)
        {
        }
    }

    public class MvxViewModelViewLookupBuilder
    {
    }

    public class MvxChildViewModelCache
    {
    }
}
