/*
 * A five-step rating control that builds items numbered 1 to 5 and marks the first N as selected
 * for a bindable integer Evaluation. A value can arrive from a binding, through the
 * property-changed callback, or from a tap, through SelectionCommand with an int parameter. Both
 * paths end in Evaluate.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.ViewModels.EvaluationViewModel;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvaluationView : DisposableView
    {
        public static readonly BindableProperty EvaluationProperty =
            BindableProperty.Create(
                propertyName: nameof(Evaluation),
                returnType: typeof(int),
                defaultBindingMode: BindingMode.OneWay,
                declaringType: typeof(EvaluationView),
                defaultValue: 0,
                propertyChanged: EvaluationPropertyChaged);

        /// <summary>
        /// True only while the command handler writes Evaluation itself.
        /// </summary>
        bool _isEvaluating = false;

        private static void EvaluationPropertyChaged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is EvaluationView view)
            {
                // The flag check stops the callback from running Evaluate again when the command
                // handler has already done it.
                if (!view._isEvaluating && newValue is int evaluation)
                {
                    view.Evaluate(evaluation);
                }
            }
        }

        public List<EvaluationViewModel> Items { get; }

        public int Evaluation
        {
            get => (int)GetValue(EvaluationProperty);
            set => SetValue(EvaluationProperty, value);
        }

        public ICommand SelectionCommand { get; }

        public EvaluationView()
        {
            Items = new List<EvaluationViewModel>();
            Enumerable.Range(1, 5).ToList().ForEach(x=>
            {
                Items.Add(new EvaluationViewModel(x));
            });
            SelectionCommand = new Command(SelectionCommandHandler);
            InitializeComponent();
        }

        private void SelectionCommandHandler(object parameter)
        {
            if(parameter is int evaluation)
            {
                Evaluate(evaluation);
                // The flag is raised before SetValue so the synchronous property-changed callback
                // sees it and skips the duplicate Evaluate.
                _isEvaluating = true;
                SetValue(EvaluationProperty, evaluation);
                _isEvaluating = false;
            }
        }

        private void Evaluate(int evaluation)
        {
            // For example, 3 selects items 1–3 and clears 4–5. Zero or a negative value clears all
            // items, and a value above 5 selects all.
            Items.Take(evaluation).ToList().ForEach(x => x.IsSelected = true);
            Items.Skip(evaluation).ToList().ForEach(x => x.IsSelected = false);
        }
    }
}
