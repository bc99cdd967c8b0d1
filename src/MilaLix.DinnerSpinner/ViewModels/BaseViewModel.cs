/*
 * Shared base for the app's view models. It gives change notice through SetProperty, an error
 * message with its show flag, and commands that open three fixed web pages. Subclasses call
 * ShowErrorMessage to surface a failure, and SetProperty takes the property name from the calling
 * member.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public const string PrivacyPolicyUrl = "https://milalix.com/dinner-spinner/privacy-policy";
        public const string InfinityUrl = "https://milalix.com/infinity";
        public const string YelpUrl = "https://www.yelp.com";

        bool _showError;
        string _errorMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShowError
        {
            get => _showError;
            set => SetProperty(ref _showError, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        /// <summary>
        /// Each instance builds its own commands once; they ignore any command parameter.
        /// </summary>
        public ICommand PrivacyPolicyCommand { get; } = new Command(async () => await Browser.OpenAsync(PrivacyPolicyUrl));
        public ICommand InfinityCommand { get; } = new Command(async () => await Browser.OpenAsync(InfinityUrl));
        public ICommand YelpCommand { get; } = new Command(async () => await Browser.OpenAsync(YelpUrl));

        /// <summary>
        /// The text is set before the flag, so whatever appears when ShowError turns true already
        /// holds the new message.
        /// </summary>
        protected void ShowErrorMessage(string message)
        {
            ErrorMessage = message;
            ShowError = true;
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value returns here, so setting the same value again raises no
            // PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
