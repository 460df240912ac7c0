using System;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace BrineVio.Core.Linker
{
	// this class should never be called in actual code
	// it is here to make sure that the linker keeps generic types
	// which we need when we only create them through reflection
	// not that the this class contains calls to new
	// but is never actually executed - just compiled as safeguard for linking
	public class LinkerPleaseInclude
	{
		/// <summary>
		/// These methods are never called; each one only references a constructor so the linker
		/// keeps types MvvmCross creates through reflection.
		/// </summary>
		public void Include(MvxSettings c)
		{
			c = new MvxSettings();
		}

		public void Include(MvxStringToTypeParser c)
		{
			c = new MvxStringToTypeParser();
		}

		public void Include(MvxPluginManager c)
		{
			// Null arguments do no harm because the body never runs.
			c = new MvxPluginManager(default(Func<Type, IMvxPluginConfiguration>));
		}

		public void Include(MvxViewModelLoader c)
		{
			c = new MvxViewModelLoader(default(IMvxViewModelLocatorCollection));
		}

		/// <summary>
		/// The unused first parameter only gives this overload its own signature; the constructor
		/// call is the part that matters.
		/// </summary>
		public void Include(MvxNavigationService service, IMvxViewModelLoader loader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider ioCProvider)
		{
			new MvxNavigationService(loader, viewDispatcher, ioCProvider);
		}

		public void Include(MvxViewModelByNameLookup c)
		{
			c = new MvxViewModelByNameLookup();
		}

		public void Include(MvxViewModelViewTypeFinder c)
		{
			c = new MvxViewModelViewTypeFinder(default(IMvxViewModelByNameLookup), default(IMvxNameMapping));
		}

		public void Include(MvxViewModelViewLookupBuilder c)
		{
			c = new MvxViewModelViewLookupBuilder();
		}

		public void Include(MvxCommandCollectionBuilder c)
		{
			c = new MvxCommandCollectionBuilder();
		}

		public void Include(MvxStringDictionaryNavigationSerializer c)
		{
			c = new MvxStringDictionaryNavigationSerializer();
		}

		public void Include(MvxChildViewModelCache c)
		{
			c = new MvxChildViewModelCache();
		}

	}
}
