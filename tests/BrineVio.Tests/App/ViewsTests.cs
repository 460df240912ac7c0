using System;
using System.Collections.Generic;
using System.Linq;
using BrineVio.Core;
using BrineVio.Tests.Support;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace BrineVio.Tests.App
{
    /// <summary>The BrineVio.Core views load with the app's resources, and each page of Setup's lookup binds to its view model.</summary>
    public class ViewsTests
    {
        [Fact]
        public void EveryViewLoadsAndEveryPageBindsToItsViewModel() => AppFixture.Run(async () =>
        {
            AppFixture.StartSetup();
            var warnings = new List<string>();
            var listener = new DelegateLogListener((category, message) =>
            {
                // "'X' property not found on 'T'" is also said of a two-way binding to a read-only X; only
                // a property that cannot be read is a broken binding.
                var match = System.Text.RegularExpressions.Regex.Match(message, "^'(.+)' property not found on '(.+?)'");
                var type = match.Success ? typeof(AusmassFormsApp).Assembly.GetType(match.Groups[2].Value) : null;
                if (category == "Binding" && type?.GetProperty(match.Groups[1].Value)?.GetMethod?.IsPublic != true)
                {
                    warnings.Add(message);
                }
            });
            Log.Listeners.Add(listener);
            try
            {
                var types = typeof(AusmassFormsApp).Assembly.GetTypes();
                var views = types.Where(t => t.Namespace?.StartsWith("BrineVio.Core.Views.Pages") == true && !t.IsAbstract
                    && !t.IsGenericTypeDefinition && typeof(Element).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
                Assert.True(views.Count > 30);
                foreach (var view in views)
                {
                    Activator.CreateInstance(view);
                }

                var lookup = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
                var pages = 0;
                // View models that are prepared with a parameter get their page only through navigation.
                foreach (var viewModel in types.Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                    && !t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxViewModel<>))))
                {
                    Type pageType;
                    try
                    {
                        pageType = lookup.GetViewType(viewModel);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    var page = (BindableObject)Activator.CreateInstance(pageType);
                    page.BindingContext = Mvx.IoCProvider.IoCConstruct(viewModel);
                    pages++;
                }

                Assert.True(pages > 0, "no page");
                Assert.True(warnings.Count == 0, string.Join("\n", warnings));
            }
            finally
            {
                Log.Listeners.Remove(listener);
            }
        });
    }
}
