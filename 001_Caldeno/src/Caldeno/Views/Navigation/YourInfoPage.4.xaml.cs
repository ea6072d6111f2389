using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.Views.Navigation {
    public partial class YourInfoPage : ContentPage {
        private sealed partial class gh {
            /// <summary>
            /// Builds one tag row: a grid with the select marker and "#Name" in column 0 and the
            /// red "X" delete label in column 1; column 2 takes the remaining width.
            /// </summary>
            internal object LoadDataTemplate() {
                var page = FindReference("yourInfoPage");

                var itemGrid = new Grid {
                    Margin = new Thickness(0d),
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    HorizontalOptions = LayoutOptions.Start
                };
                itemGrid.SetBinding(Layout.PaddingProperty, new Binding("Padding"));

                var tagGrid = new Grid {
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength(22d) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(tagGrid, 0);

                var selectTap = new TapGestureRecognizer();
                // Commands live on the page's BindingContext, not the item, so the binding is
                // sourced from the named page; the item itself goes as the parameter.
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnSelectTopList", source: page));
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tagGrid.GestureRecognizers.Add(selectTap);

                var outerFrame = new Frame();
                Grid.SetColumn(outerFrame, 0);
                outerFrame.Style = (Style)FindResource("GenderFrameOuterStyle");
                tagGrid.Children.Add(outerFrame);

                var innerFrame = new Frame();
                Grid.SetColumn(innerFrame, 0);
                // The inner frame sits over the outer one in the same cell and is shown only while
                // IsSelected is true, forming the selected marker.
                innerFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
                innerFrame.Style = (Style)FindResource("GenderFrameInnerStyle");
                tagGrid.Children.Add(innerFrame);

                var nameLabel = new Label {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 15d
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: "#{0}"));
                nameLabel.FontFamily = (string)FindResource("BarlowSemiboldFontFamily");

                // Two triggers cover both states so the colour switches back when IsSelected turns
                // false; neither state keeps the label's default colour.
                var selectedTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
                nameLabel.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("IsSelected"),
                    Value = "False"
                };
                unselectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#797970") });
                nameLabel.Triggers.Add(unselectedTrigger);

                tagGrid.Children.Add(nameLabel);
                itemGrid.Children.Add(tagGrid);

                var deleteLabel = new Label {
                    Text = "X",
                    TextColor = Color.FromHex("#C30E2E"),
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 1 of the outer grid, next to the tag grid in column 0; the tag grid has
                // its own column 1 for the name.
                Grid.SetColumn(deleteLabel, 1);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteTopList", source: page));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteLabel.GestureRecognizers.Add(deleteTap);

                itemGrid.Children.Add(deleteLabel);
                return itemGrid;
            }

            /// <summary>
            /// Returns the first match from the nearest name scope among parentValues, or null when
            /// no scope holds the name, which leaves the command bindings with no source.
            /// </summary>
            private object FindReference(string name) {
                foreach (var value in parentValues) {
                    if (value is BindableObject bindable) {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            /// <summary>
            /// A key found in an element's own Resources takes precedence over the application
            /// dictionary; a key missing everywhere throws from the application indexer.
            /// </summary>
            private object FindResource(string key) {
                foreach (var value in parentValues) {
                    if (value is VisualElement element && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
