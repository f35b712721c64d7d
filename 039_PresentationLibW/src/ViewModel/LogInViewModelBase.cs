/*
 * Builds one menu item per saved login from the shared configuration. Choosing an item writes that
 * login into the abstract Username, which each subclass supplies.
 */
namespace PresentationLibW.ViewModel
{
    using VALSAFEN.UI.Shared.Infrastructure;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using VALSAFEN.Client.Core.Settings;

    public abstract class LogInViewModelBase : ViewModelBase
    {
      public IEnumerable<MenuItem> PreviousLoginsMenuItems
      {
        get
        {
          var logins = Config.Instance.Logins;
          var itemList = new MenuItem[logins.Count];
          for (var i = 0; i < logins.Count; i++)
          {
            // WPF treats a single underscore in a menu header as an access-key marker, so
            // underscores are doubled for display and halved again before Username is assigned.
            var value = logins[i].Replace("_", "__");
            itemList[i] = new MenuItem
            {
              Header = value,
              Command = new DelegateCommand(() => Username = value.Replace("__", "_"))
            };
          }
          return itemList;
        }
      }

      public abstract string Username { get; set; }
    }
}
