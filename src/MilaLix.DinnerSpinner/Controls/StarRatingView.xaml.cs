/*
 * Shows a star rating image for a numeric rating in Xamarin.Forms. Each change to Rating runs
 * SetRating, which turns the number into an image name and stores it in the bindable StarImage
 * property. Only whole and half values from 1 to 5 get their own image; every other value gets the
 * zero-star image.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MilaLix.DinnerSpinner.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarRatingView : ContentView
    {
        public static readonly BindableProperty StarImageProperty = BindableProperty.Create(propertyName: "StarImage", returnType: typeof(string), declaringType: typeof(StarRatingView));

        public string StarImage
        {
            get => (string)GetValue(StarImageProperty);
            set => SetValue(StarImageProperty, value);
        }

        /// <summary>
        /// The change callback keeps StarImage in step with Rating on every assignment.
        /// </summary>
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(propertyName: "Rating", returnType: typeof(double), declaringType: typeof(StarRatingView), propertyChanged: SetRating);

        public double Rating
        {
            get => (double)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        static void SetRating(BindableObject bindable, object oldValue, object newValue)
        {
            var starRatingView = bindable as StarRatingView;
            if (newValue is double rating)
            {
                // Matching is exact, so 3.5 gives "stars_regular_3_half", while 3.7 or 0 fall to
                // "stars_regular_0".
                starRatingView.StarImage = rating switch
                {
                    1 => "stars_regular_1",
                    1.5 => "stars_regular_1_half",
                    2 => "stars_regular_2",
                    2.5 => "stars_regular_2_half",
                    3 => "stars_regular_3",
                    3.5 => "stars_regular_3_half",
                    4 => "stars_regular_4",
                    4.5 => "stars_regular_4_half",
                    5 => "stars_regular_5",
                    _ => "stars_regular_0"
                };
                return;
            }
            else
            {
                // A value that is not a double hides the whole view instead of picking an image.
                starRatingView.IsVisible = false;
            }
        }

        public StarRatingView()
        {
            InitializeComponent();
        }
    }
}
