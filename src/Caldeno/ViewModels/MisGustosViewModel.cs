/*
 * Runs a fixed food-preference questionnaire and sends the chosen answers to the session service.
 * The constructor fills `Questions` with hard-coded questions. Taps on answers go through
 * `OnAnswerCommand`, which flips `Answer.IsSelected` and, for single-answer questions, clears the
 * other answers first. `OnSaveMyTastesCommand` reads those flags back by question Id, turns them
 * into plain strings and calls `SessionManager.Instance.SaveMyTastes`. `AppMobileSettings.IsLogin`
 * decides which of the menu or close button is shown, and where navigation goes after saving or
 * going back.
 */
using LanbeLia.Helpers;
using Caldeno.Helpers;
using Caldeno.Models.MyTastes;
using LanbeLia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class MisGustosViewModel : BaseViewModel
    {
        private Action _onClose;
        /// <summary>
        /// Each of these three properties reads `AppMobileSettings.IsLogin` whenever a binding asks
        /// for it. A logged-in user gets the flyout and the menu button, and anyone else gets only
        /// the close button, so the two buttons are never shown together.
        /// </summary>
        public FlyoutBehavior MenuAvailable => AppMobileSettings.IsLogin ? FlyoutBehavior.Flyout : FlyoutBehavior.Disabled;
        public bool HasCloseButton => !AppMobileSettings.IsLogin;
        public bool HasMenuButton => AppMobileSettings.IsLogin;
        public Command OnAnswerCommand { get; }
        public Command OnSaveMyTastesCommand { get; }
        /// <summary>
        /// Holds the questions built in `LoadDataAsync`, with Ids "1", "3", "4", "5" and "6". The
        /// save method finds each question by these literal Ids, so an Id changed in one place and
        /// not the other quietly sends empty values.
        /// </summary>
        public ObservableCollection<Question> Questions { get; } = new ObservableCollection<Question>();
        public Command OnMenuCommand { get; }
        public MisGustosViewModel()
        {
            // This handler is attached before `LoadDataAsync` runs, so each of the five `Add`
            // calls there raises a change notification for `Questions`.
            Questions.CollectionChanged += Questions_CollectionChanged;
            // The typed command receives the tapped `Answer` as its binding parameter and passes
            // it straight to the toggle logic.
            OnAnswerCommand = new Command<Answer>((answer) => ExecuteAnswerCommand(answer));
            OnSaveMyTastesCommand = new Command((obj) => ExecuteSaveMyTastesCommand(obj));
            OnMenuCommand = new Command((obj) => ExecuteMenuCommand(obj));
            // `LoadDataAsync` contains no `await`, so it runs to the end on this thread, and
            // `Questions` is fully filled when the constructor returns even though the task is not
            // awaited.
            LoadDataAsync();
        }

        private void Questions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Forwards every add, remove or reset of the collection as a property change on
            // `Questions` itself.
            OnPropertyChanged(nameof(Questions));
        }

        /// <summary>
        /// Toggles one answer. Tapping an answer that is already selected always just clears it, so
        /// a single-answer question can end with nothing selected. For example, with answer "2" of
        /// question "1" selected, tapping answer "3" clears all three answers of that question and
        /// then selects "3". Tapping "3" again leaves none selected.
        /// </summary>
        private void ExecuteAnswerCommand(Answer answer)
        {
            // A null parameter, such as a command fired without a bound answer, does nothing.
            if (answer != null)
            {
                if (answer.IsSelected)
                {
                    answer.IsSelected = false;
                    return;
                }
                // The parent question is found through the answer's `QuestionId`. If no question
                // matches, nothing is cleared and the answer is still selected, as it would be in
                // a multi-answer question.
                var question = Questions?.FirstOrDefault((q) => q.Id == answer.QuestionId);
                if (question?.IsUniqueAnswer == true)
                    question.Answers.ForEach((a) => { a.IsSelected = false; });
                answer.IsSelected = true;
            }
        }

        /// <summary>
        /// The method is `async void` and runs from a command, so everything is inside the try: any
        /// exception ends in the error alert rather than reaching the caller. Every exit path after
        /// `IsBusy = true` sets it back to false.
        /// </summary>
        private async void ExecuteSaveMyTastesCommand(object obj)
        {
            try
            {
                // The connectivity check runs before `IsBusy` is set, so going offline shows the
                // no-internet alert and never leaves the page busy.
                if (!App.IsInternetAvailable)
                {
                    await AlertManager.NoInternetAlertAsync();
                    return;
                }
                IsBusy = true;
                // The goal is the text of the first selected answer of question "1", or "" when
                // nothing is selected.
                var goal = Questions?.FirstOrDefault((q) => q.Id == "1")?.Answers?.FirstOrDefault((a) => a.IsSelected)?.Text ?? "";
                string charac = "";
                var favoriteFoods = Questions?.FirstOrDefault((q) => q.Id == "3")?.Answers;
                // Every selected food answer is added. If question "3" were missing,
                // `favoriteFoods` would be null, this loop would throw, and the catch would show
                // the error alert.
                foreach (var item in favoriteFoods)
                {
                    if (item.IsSelected)
                    {
                        // Joins the texts with a comma and no space. For example, selecting
                        // "Pollo" then "Pasta" gives "Pollo,Pasta", and selecting nothing gives
                        // "".
                        charac += charac.Length > 0 ? $",{item.Text}" : $"{item.Text}";
                    }
                }
                // The time range comes from the bounds strings of the selected answer of question
                // "4". For example, "De 15 a 45 min." gives "15" and "45", and no selection gives
                // "" for both.
                var sMinTime = Questions?.FirstOrDefault((q) => q.Id == "4")?.Answers?.FirstOrDefault((a) => a.IsSelected)?.ValueMin ?? "";
                var sMaxTime = Questions?.FirstOrDefault((q) => q.Id == "4")?.Answers?.FirstOrDefault((a) => a.IsSelected)?.ValueMax ?? "";
                string flavorLong = "";
                var allergies = Questions?.FirstOrDefault((q) => q.Id == "5")?.Answers;
                foreach (var item in allergies)
                {
                    if (item.IsSelected)
                    {
                        // Uses the same comma join as the foods. For example, "Huevo" and "Gluten"
                        // give "Huevo,Gluten".
                        flavorLong += flavorLong.Length > 0 ? $",{item.Text}" : $"{item.Text}";
                    }
                }
                // The age range comes from question "6" in the same way. For example, "De 41 a 55"
                // gives "41" and "55".
                var sMinAge = Questions?.FirstOrDefault((q) => q.Id == "6")?.Answers?.FirstOrDefault((a) => a.IsSelected)?.ValueMin ?? "";
                var sMaxAge = Questions?.FirstOrDefault((q) => q.Id == "6")?.Answers?.FirstOrDefault((a) => a.IsSelected)?.ValueMax ?? "";

                // The arguments are passed in positional order: age min and max, time min and max,
                // goal, an empty string, foods, then allergies. Reordering them changes what the
                // service receives.
                var response = await SessionManager.Instance.SaveMyTastes(sMinAge, sMaxAge, sMinTime, sMaxTime, goal, "", charac, flavorLong);
                if (response.IsSuccess)
                {
                    // A logged-in user sees a confirmation, returns to the `//home` route, and
                    // then `App.LoadStores` runs after that navigation has finished.
                    if (AppMobileSettings.IsLogin)
                    {
                        IsBusy = false;
                        await AlertManager.ShowAlert("Mis Gustos", $"¡Se guardaron tus respuesta con éxito!", "Ok", AlertManager.AlertType.Standard, false);
                        await Shell.Current.GoToAsync("//home");
                        App.LoadStores();
                    }
                    else
                    {
                        // For a user who is not logged in, the page is popped without awaiting,
                        // and `App.LogIn` is awaited straight after.
                        IsBusy = false;
                        Shell.Current.Navigation.PopAsync();
                        await App.LogIn();
                    }
                }
                else
                {
                    // When the service reports failure, `IsBusy` is cleared before the alert so
                    // the busy state does not show behind it.
                    IsBusy = false;
                    await AlertManager.ShowAlert("Error", $"No se guardaron tus respuestas. por favor intentelo de nuevo", "Ok", AlertManager.AlertType.Standard, false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookups, the loops or the save call all reach this branch
                // and show the same message as a reported failure.
                IsBusy = false;
                await AlertManager.ShowAlert("Error", $"No se guardaron tus respuestas. por favor intentelo de nuevo", "Ok", AlertManager.AlertType.Standard, false);
            }
        }

        /// <summary>
        /// Repeats the navigation that follows a successful save, but nothing is saved and no alert
        /// is shown. A logged-in user goes to `//home` and stores are loaded; anyone else gets a
        /// pop, then `App.LogIn`.
        /// </summary>
        public override async void ExecuteGoBackCommand(object obj)
        {
            if (AppMobileSettings.IsLogin)
            {
                IsBusy = false;
                await Shell.Current.GoToAsync("//home");
                App.LoadStores();
            }
            else
            {
                IsBusy = false;
                Shell.Current.Navigation.PopAsync();
                await App.LogIn();
            }
        }

        /// <summary>
        /// Opens the Shell flyout menu; this needs a current `Shell` and touches no view-model
        /// state.
        /// </summary>
        private static void ExecuteMenuCommand(object obj)
        {
            Shell.Current.FlyoutIsPresented = true;
        }

        /// <summary>
        /// Builds the questionnaire in display order. Each answer's `QuestionId` must equal its
        /// parent question's `Id` so that `ExecuteAnswerCommand` can find the parent, and answer
        /// Ids are unique across all questions.
        /// </summary>
        private async Task LoadDataAsync()
        {
            // Question "1" is single-answer, and the save sends the selected answer's text as the
            // goal.
            Questions.Add(new Question()
            {
                Id = "1",
                Text = $"Te gustaría...",
                IsUniqueAnswer = true,
                Answers = new List<Answer>()
                {
                    new Answer()
                    {
                        Id = "1",
                        QuestionId = "1",
                        Text = "Ser más fit y menos fat"
                    },
                    new Answer()
                    {
                        Id = "2",
                        QuestionId = "1",
                        Text = "Mejorar mis habilidades en la cocina"
                    },
                    new Answer()
                    {
                        Id = "3",
                        QuestionId = "1",
                        Text = "Descubrir nuevas recetas"
                    }
                }
            });

            // Question "3" allows many answers, and the save sends every selected text as one
            // comma-joined string.
            Questions.Add(new Question()
            {
                Id = "3",
                Text = $"¿Qué tipo de comida prefieres?",
                IsUniqueAnswer = false,
                Answers = new List<Answer>()
                {
                    new Answer()
                    {
                        Id = "40",
                        QuestionId = "3",
                        Text = "Pescados y mariscos",
                    },
                    new Answer()
                    {
                        Id = "41",
                        QuestionId = "3",
                        Text = "Pollo"
                    },
                    new Answer()
                    {
                        Id = "42",
                        QuestionId = "3",
                        Text = "Carne"
                    },
                    new Answer()
                    {
                        Id = "43",
                        QuestionId = "3",
                        Text = "Pasta"
                    },
                    new Answer()
                    {
                        Id = "44",
                        QuestionId = "3",
                        Text = "Ensalada"
                    }
                }
            });


            // Question "4" is single-answer, and each answer carries `ValueMin` and `ValueMax`
            // strings that become the time range sent on save.
            Questions.Add(new Question()
            {
                Id = "4",
                Text = $"¿Cuánto tiempo le dedicas a la cocinada?",
                IsUniqueAnswer = true,
                Answers = new List<Answer>()
                {
                    new Answer()
                    {
                        // Next to each other, the ranges share their edge values, for example 15
                        // ending the first answer and starting the second.
                        Id = "7",
                        QuestionId = "4",
                        Text = "Menos de 15 min.",
                        ValueMin = "0",
                        ValueMax = "15"
                    },
                    new Answer()
                    {
                        Id = "8",
                        QuestionId = "4",
                        Text = "De 15 a 45 min.",
                        ValueMin = "15",
                        ValueMax = "45"
                    },
                    new Answer()
                    {
                        Id = "9",
                        QuestionId = "4",
                        Text = "Más de 45 min.",
                        ValueMin = "45",
                        ValueMax = "125"
                    }
                }
            });

            // Question "5" allows many answers and sends the selected texts comma-joined.
            // "Ninguna" is toggled like any other answer and does not clear the rest.
            Questions.Add(new Question()
            {
                Id = "5",
                Text = $"¿Alergias o intolerancias?",
                IsUniqueAnswer = false,
                Answers = new List<Answer>()
                {
                    new Answer()
                    {
                        Id = "11",
                        QuestionId = "5",
                        Text = "Huevo"
                    },
                    new Answer()
                    {
                        Id = "12",
                        QuestionId = "5",
                        Text = "Mariscos"
                    },
                    new Answer()
                    {
                        Id = "13",
                        QuestionId = "5",
                        Text = "Lactosa"
                    },
                    new Answer()
                    {
                        Id = "14",
                        QuestionId = "5",
                        Text = "Gluten"
                    },
                    new Answer()
                    {
                        Id = "15",
                        QuestionId = "5",
                        Text = "Chocolate"
                    },
                    new Answer()
                    {
                        Id = "16",
                        QuestionId = "5",
                        Text = "Brócoli"
                    },
                    new Answer()
                    {
                        Id = "17",
                        QuestionId = "5",
                        Text = "Aguacate"
                    },
                    new Answer()
                    {
                        Id = "18",
                        QuestionId = "5",
                        Text = "Cebolla"
                    },
                    new Answer()
                    {
                        Id = "19",
                        QuestionId = "5",
                        Text = "Cacahuates"
                    },
                    new Answer()
                    {
                        Id = "20",
                        QuestionId = "5",
                        Text = "Soja"
                    },
                    new Answer()
                    {
                        Id = "21",
                        QuestionId = "5",
                        Text = "Trigo"
                    },
                    new Answer()
                    {
                        Id = "22",
                        QuestionId = "5",
                        Text = "Frutos Secos"
                    },
                    new Answer()
                    {
                        Id = "23",
                        QuestionId = "5",
                        Text = "Pescado"
                    },
                    new Answer()
                    {
                        Id = "24",
                        QuestionId = "5",
                        Text = "Legumbres"
                    },
                    new Answer()
                    {
                        Id = "25",
                        QuestionId = "5",
                        Text = "Durazno"
                    },
                    new Answer()
                    {
                        Id = "26",
                        QuestionId = "5",
                        Text = "Ciruela"
                    },
                    new Answer()
                    {
                        Id = "27",
                        QuestionId = "5",
                        Text = "Fresa"
                    },
                    new Answer()
                    {
                        Id = "28",
                        QuestionId = "5",
                        Text = "Kiwi"
                    },
                    new Answer()
                    {
                        Id = "29",
                        QuestionId = "5",
                        Text = "Plátano"
                    },
                    new Answer()
                    {
                        Id = "30",
                        QuestionId = "5",
                        Text = "Nueces"
                    },
                    new Answer()
                    {
                        Id = "31",
                        QuestionId = "5",
                        Text = "Avellanas"
                    },
                    new Answer()
                    {
                        Id = "32",
                        QuestionId = "5",
                        Text = "Pistaches"
                    },
                    new Answer()
                    {
                        Id = "33",
                        QuestionId = "5",
                        Text = "Piñones"
                    },
                    new Answer()
                    {
                        Id = "34",
                        QuestionId = "5",
                        Text = "Arroz"
                    },
                    new Answer()
                    {
                        Id = "35",
                        QuestionId = "5",
                        Text = "Ninguna"
                    }
                }
            });

            // Question "6" is single-answer, and the save sends the selected answer's `ValueMin`
            // and `ValueMax` as the age range rather than its text.
            Questions.Add(new Question()
            {
                Id = "6",
                Text = $"Acá entre nos, ¿cuántos años tienes?",
                IsUniqueAnswer = true,
                Answers = new List<Answer>()
                {
                    new Answer()
                    {
                        Id = "36",
                        QuestionId = "6",
                        Text = "Menos de 25",
                        ValueMin = "0",
                        ValueMax = "29"
                    },
                    new Answer()
                    {
                        Id = "37",
                        QuestionId = "6",
                        Text = "De 25 a 40",
                        ValueMin = "25",
                        ValueMax = "40"
                    },
                    new Answer()
                    {
                        Id = "38",
                        QuestionId = "6",
                        Text = "De 41 a 55",
                        ValueMin = "41",
                        ValueMax = "55"
                    },
                    new Answer()
                    {
                        Id = "39",
                        QuestionId = "6",
                        Text = "Más de 55",
                        ValueMin = "55",
                        ValueMax = "100"
                    }
                }
            });
        }
    }
}
