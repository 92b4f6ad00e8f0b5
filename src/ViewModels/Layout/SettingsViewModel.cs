/*
 * One settings row: a title, its text and the Action it runs.
 */
using System;

namespace EvnoTor.Routes.Mobile.ViewModels.Layout
{
    public class SettingsViewModel
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public Action Action { get; set; }
    }
}
