/*
 * Drives a four-slide onboarding carousel. Position holds the current slide index, and each real
 * change recomputes the skip button label: empty until the last slide, then "Finalizar".
 * SkipCommand moves ahead one slide, or on the last slide pops the top modal page. The constructor
 * sets an empty label, builds the slides, then creates the command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Renrator.Models;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;

namespace Renrator.ViewModel
{
    public class OnboardingViewModel : BaseViewModel
    {
        private ObservableCollection<OnboardingModel> items;
        public ObservableCollection<OnboardingModel> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        private string skipButtonText;
        public string SkipButtonText
        {
            get => skipButtonText;
            set => SetProperty(ref skipButtonText, value);
        }

        private int position;
        public int Position
        {
            get => position;
            set
            {
                // SetProperty returns true only on a real change, so setting the same index leaves
                // the label alone.
                if (SetProperty(ref position, value))
                {
                    UpdateSkipButtonText();
                }
            }
        }

        public ICommand SkipCommand { get; private set; }

        public OnboardingViewModel()
        {
            // Sets the first label directly, since Position stays 0 and LastPositionReached, which
            // needs items, is not called yet.
            SetSkipButtonText("");
            InitializeOnBoarding();
            InitializeSkipCommand();
        }

        private void SetSkipButtonText(string skipButtonText)
        {
            SkipButtonText = skipButtonText;
        }
        
        private void InitializeOnBoarding()
        {
            var onboardingItems = new ObservableCollection<OnboardingModel>();

            onboardingItems.Add(new OnboardingModel()
            {
                Title = "Ahorra tiempo",
                Content = "Programando tus actividades, tareas, exámenes y clases virtuales de forma fácil",
                ImageUrl = "slide_1"
            });

            onboardingItems.Add(new OnboardingModel()
            {
                Title = "Todo en una sola herramienta",
                Content = "Imparte clases en línea en una sola herramienta, asigna quiz, tareas",
                ImageUrl = "slide_2"
            });

            onboardingItems.Add(new OnboardingModel()
            {
                Title = "Organiza, Corrige y Evalúa ",
                Content = "Corrige con una potente libreta de notas",
                ImageUrl = "slide_3"
            });

            onboardingItems.Add(new OnboardingModel()
            {
                Title = "Sigue en tiempo real el desempeño de tus alumnos",
                Content = "Gráficas, reportes y muchos recursos más",
                ImageUrl = "slide_4"
            });

            // Assigning through the property raises one change notification for the whole list.
            Items = onboardingItems;
        }

        private void InitializeSkipCommand()
        {
            SkipCommand = new MvvmHelpers.Commands.Command(() =>
            {
                if (LastPositionReached())
                {
                    ExitOnBoarding();
                    return;
                }

                MoveToNextPosition();
            });
        }

        private static void ExitOnBoarding()
        {
            // Closes onboarding by popping the top modal page from the app's main page, without
            // awaiting.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void MoveToNextPosition()
        {
            // ++Position reads 2, sets 3 and updates the label; the outer assignment sets 3 again,
            // which SetProperty ignores, so the label updates only once.
            Position = ++Position;
        }

        private bool LastPositionReached()
        {
            // With four slides the last index is 3; with an empty list the comparison is against
            // -1.
            return Position == items.Count - 1;
        }

        private void UpdateSkipButtonText()
        {
            if (LastPositionReached())
            {
                SetSkipButtonText("Finalizar");
                return;
            }

            SetSkipButtonText("");
        }
    }
}
