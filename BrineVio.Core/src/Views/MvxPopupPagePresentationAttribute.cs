/*
 * Presentation attribute for popup pages that never wraps them in a navigation page: the getter
 * always returns false, and setting true throws.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;

namespace BrineVio.Core.Views
{
    public class MvxPopupPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public override bool WrapInNavigationPage
        {
            get
            {
                return false;
            }
            set
            {
                // Setting false is accepted and has no effect.
                if (value == true)
                {
                    throw new InvalidOperationException(
                        @"MvxPopupPagePresentationAttribute can have WrapInNavigationPage set to true!");
                }
            }
        }
    }
}
