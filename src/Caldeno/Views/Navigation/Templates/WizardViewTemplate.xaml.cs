/*
 * Defines a content view that holds only bindable properties and has no logic of its own. These
 * are commands for moving forward and back and for choosing a meal, flavour, dish category, meal
 * style or item, plus a title, a step index, grid layout settings, the current selections and two
 * item sources. Each static BindableProperty holds the stored value and its default. Each CLR
 * property below only casts GetValue or calls SetValue, so bindings and code read the same state.
 * Most properties bind two-way by default, and the two item sources bind one-way.
 */
using Caldeno.Models;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Templates
{
    public class WizardViewTemplate : ContentView
    {
        /// <summary>
        /// Commands default to null, so anything invoking them from markup must cope with an unset
        /// command; TwoWay lets a command assigned inside the view be written back to the bound
        /// source.
        /// </summary>
        public static BindableProperty OnNextCommandProperty = BindableProperty.Create("OnNextCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        public static BindableProperty OnPrevCommandProperty = BindableProperty.Create("OnPrevCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        public static BindableProperty OnSelectMealCommandProperty = BindableProperty.Create("OnSelectMealCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        public static BindableProperty OnSelectFlavourCommandProperty = BindableProperty.Create("OnSelectFlavourCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        public static BindableProperty OnSelectDishCategoryCommandProperty = BindableProperty.Create("OnSelectDishCategoryCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        public static BindableProperty OnSelectMealStyleCommandProperty = BindableProperty.Create("OnSelectMealStyleCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        /// <summary>
        /// Title starts as an empty string rather than null.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(WizardViewTemplate), string.Empty, BindingMode.TwoWay);
        /// <summary>
        /// WizardSelected is a plain int starting at 0; nothing here limits its range, so any
        /// bounds check against the number of steps must happen where it is read or set.
        /// </summary>
        public static BindableProperty WizardSelectedProperty = BindableProperty.Create("WizardSelected", typeof(int), typeof(WizardViewTemplate), 0, BindingMode.TwoWay);
        /// <summary>
        /// Colums defaults to 1, so a view that never sets it lays items out in a single column;
        /// the literal 1 is an int, matching the declared type as BindableProperty.Create requires
        /// of a default.
        /// </summary>
        public static BindableProperty ColumsProperty = BindableProperty.Create("Colums", typeof(int), typeof(WizardViewTemplate), 1, BindingMode.TwoWay);
        /// <summary>
        /// The 0d suffix makes the default a double; a bare 0 would be an int and would not match
        /// the declared double type.
        /// </summary>
        public static BindableProperty HorizontalItemSpacingProperty = BindableProperty.Create("HorizontalItemSpacing", typeof(double), typeof(WizardViewTemplate), 0d, BindingMode.TwoWay);
        public static BindableProperty VerticalItemSpacingProperty = BindableProperty.Create("VerticalItemSpacing", typeof(double), typeof(WizardViewTemplate), 0d, BindingMode.TwoWay);
        /// <summary>
        /// default(Thickness) is a zero margin on all four sides.
        /// </summary>
        public static BindableProperty ItemsMarginProperty = BindableProperty.Create("ItemsMargin", typeof(Thickness), typeof(WizardViewTemplate), default(Thickness), BindingMode.TwoWay);
        /// <summary>
        /// Each selection enum starts at its None member, so an untouched wizard reports no meal,
        /// flavour, style or category chosen.
        /// </summary>
        public static BindableProperty MealProperty = BindableProperty.Create("Meal", typeof(Meal), typeof(WizardViewTemplate), Meal.None, BindingMode.TwoWay);
        public static BindableProperty FlavourProperty = BindableProperty.Create("Flavour", typeof(Flavour), typeof(WizardViewTemplate), Flavour.None, BindingMode.TwoWay);
        /// <summary>
        /// OneWay means the collection flows only from the source into the view, so replacing
        /// FlavourItems on the view is not pushed back.
        /// </summary>
        public static readonly BindableProperty FlavourItemsProperty = BindableProperty.Create("FlavourItems", typeof(IEnumerable), typeof(WizardViewTemplate), null, BindingMode.OneWay);
        public static BindableProperty MealStyleProperty = BindableProperty.Create("MealStyle", typeof(MealStyle), typeof(WizardViewTemplate), MealStyle.None, BindingMode.TwoWay);
        public static BindableProperty DishCategoryProperty = BindableProperty.Create("DishCategory", typeof(DishCategory), typeof(WizardViewTemplate), DishCategory.None, BindingMode.TwoWay);
        public static readonly BindableProperty OnSelectItemCommandProperty = BindableProperty.Create("OnSelectItemCommand", typeof(Command), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        /// <summary>
        /// Typed as object so an item of any type from Items can be selected; the getter therefore
        /// returns it without a cast.
        /// </summary>
        public static BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object), typeof(WizardViewTemplate), null, BindingMode.TwoWay);
        /// <summary>
        /// The trailing null is the validateValue delegate, so any IEnumerable, including null, is
        /// accepted.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create("Items", typeof(IEnumerable), typeof(WizardViewTemplate), null, BindingMode.OneWay, null);

        /// <summary>
        /// Nothing to initialise, because every value comes from the defaults registered above.
        /// </summary>
        public WizardViewTemplate()
        {
        }

        #region Properties
        /// <summary>
        /// These wrappers only convert between the typed property and the bindable store. Bindings
        /// call SetValue directly, so logic added to a setter here would not run for bound updates;
        /// code that must react to those updates belongs in a propertyChanged callback on the
        /// BindableProperty.
        /// </summary>
        public Command OnNextCommand
        {
            get { return (Command)GetValue(OnNextCommandProperty); }
            set { SetValue(OnNextCommandProperty, value); }
        }
        public Command OnPrevCommand
        {
            get { return (Command)GetValue(OnPrevCommandProperty); }
            set { SetValue(OnPrevCommandProperty, value); }
        }

        public Command OnSelectMealCommand
        {
            get { return (Command)GetValue(OnSelectMealCommandProperty); }
            set { SetValue(OnSelectMealCommandProperty, value); }
        }
        public Command OnSelectFlavourCommand
        {
            get { return (Command)GetValue(OnSelectFlavourCommandProperty); }
            set { SetValue(OnSelectFlavourCommandProperty, value); }
        }
        public Command OnSelectDishCategoryCommand
        {
            get { return (Command)GetValue(OnSelectDishCategoryCommandProperty); }
            set { SetValue(OnSelectDishCategoryCommandProperty, value); }
        }
        public Command OnSelectMealStyleCommand
        {
            get { return (Command)GetValue(OnSelectMealStyleCommandProperty); }
            set { SetValue(OnSelectMealStyleCommandProperty, value); }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public int WizardSelected
        {
            // The unboxing cast to int works because the default and every value set through this
            // property are boxed ints.
            get { return (int)GetValue(WizardSelectedProperty); }
            set { SetValue(WizardSelectedProperty, value); }
        }
        public int Colums
        {
            get { return (int)GetValue(ColumsProperty); }
            set { SetValue(ColumsProperty, value); }
        }
        public double HorizontalItemSpacing
        {
            get { return (double)GetValue(HorizontalItemSpacingProperty); }
            set { SetValue(HorizontalItemSpacingProperty, value); }
        }
        public double VerticalItemSpacing
        {
            get { return (double)GetValue(VerticalItemSpacingProperty); }
            set { SetValue(VerticalItemSpacingProperty, value); }
        }
        public Thickness ItemsMargin
        {
            get { return (Thickness)GetValue(ItemsMarginProperty); }
            set { SetValue(ItemsMarginProperty, value); }
        }

        public Meal Meal
        {
            get { return (Meal)GetValue(MealProperty); }
            set { SetValue(MealProperty, value); }
        }
        public Flavour Flavour
        {
            get { return (Flavour)GetValue(FlavourProperty); }
            set { SetValue(FlavourProperty, value); }
        }
        public IEnumerable FlavourItems
        {
            get { return (IEnumerable)GetValue(FlavourItemsProperty); }
            set { SetValue(FlavourItemsProperty, value); }
        }
        public MealStyle MealStyle
        {
            get { return (MealStyle)GetValue(MealStyleProperty); }
            set { SetValue(MealStyleProperty, value); }
        }
        public DishCategory DishCategory
        {
            get { return (DishCategory)GetValue(DishCategoryProperty); }
            set { SetValue(DishCategoryProperty, value); }
        }

        public Command OnSelectItemCommand
        {
            get { return (Command)GetValue(OnSelectItemCommandProperty); }
            set { SetValue(OnSelectItemCommandProperty, value); }
        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        public IEnumerable Items
        {
            get { return (IEnumerable)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        #endregion
    }
}
