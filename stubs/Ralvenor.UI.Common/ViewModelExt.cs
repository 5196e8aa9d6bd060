// Stand-in for the maker's library Ralvenor.UI.Common (not available): the view-model base.
using System.ComponentModel;
using Ralvenor.Localization;

namespace Ralvenor.UI.Common.ViewModels
{
    /// <summary>
    /// A view model with change notification and its localized strings.
    /// </summary>
    public class ViewModelExt : INotifyPropertyChanged
    {
        public ViewModelExt()
        {
            ViewModelLocalizer = new ViewModelLocalizer(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewModelLocalizer ViewModelLocalizer { get; }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void RaisePropertyChanged(string propertyName) => OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// The strings of a view model: its own scope is its class name.
    /// </summary>
    public class ViewModelLocalizer
    {
        private readonly object _owner;

        public ViewModelLocalizer(object owner)
        {
            _owner = owner;
        }

        public string GetValue(string key) => GetValue(_owner.GetType().Name, key);

        public string GetValue(string scope, string key) => Localizer.Instance.GetValue(_owner, scope, key);

        public string GetValueByScope(string scope, string key) => GetValue(scope, key);
    }
}
