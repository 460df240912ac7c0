/*
 * Extends the confirm dialog settings with a neutral button label and a callback that takes a
 * string.
 */
using System;
using Acr.UserDialogs;

namespace BrineVio.Core.Models.Dialogs
{
  public class ExtendedConfirmConfig : ConfirmConfig
  {
    public string NeutralButtonText { get; set; }
    public Action<string> OnExtendedAction { get; set; }
  }
}
