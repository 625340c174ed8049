/*
 * Builds the template for one month entry in code: a stack layout holding a grid where a rounded
 * background frame lies under a centred label showing the item's month. The frame and label are
 * registered by name in a name scope on the root, so the visual state setters can find them by
 * TargetName. In the Selected state the label style changes and the frame colour comes from the
 * nearest ancestor BuysHistoryViewModel. A tap anywhere on an item goes to MonthRootItem_Tapped.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Converters;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        /// <summary>
        /// Each call builds a new element tree, so every item gets its own controls, name scope and
        /// gesture recognizer.
        /// </summary>
        private object LoadDataTemplate()
        {
            var root = new StackLayout();
            var nameScope = new NameScope();
            // The scope must be set on the root that carries the visual states. Each registered
            // name must match its Setter.TargetName exactly, or the setter cannot find its target.
            NameScope.SetNameScope(root, nameScope);

            var backgroundFrame = new Frame
            {
                StyleId = "BackgroundFrame",
                HasShadow = false,
                CornerRadius = new OnPlatform<float>
                {
                    Platforms =
                    {
                        new On
                        {
                            // iOS items get a corner radius of 13 and Android items 20.
                            Platform = new List<string> { Device.iOS },
                            Value = 13f
                        },
                        new On
                        {
                            Platform = new List<string> { Device.Android },
                            Value = 20f
                        }
                    }
                }
            };
            // A dynamic resource lets a theme change recolour the frame, and the Normal state sets
            // the same key back after deselection.
            backgroundFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ItemCommonBackgroundColor");
            ((INameScope)nameScope).RegisterName("BackgroundFrame", backgroundFrame);

            // The label is input transparent, so touches on the text pass through to the tap
            // recognizer on the root.
            var title = new Label
            {
                StyleId = "Title",
                InputTransparent = true,
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            title.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
            // The one-way binding reads DateTime from the item's binding context, and the
            // converter turns it into month text.
            title.SetBinding(Label.TextProperty, new Binding("DateTime", BindingMode.OneWay, new DateTimeToMonthConverter()));
            ((INameScope)nameScope).RegisterName("Title", title);

            VisualStateManager.SetVisualStateGroups(root, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    // Xamarin.Forms uses the group name CommonStates and the state names Normal
                    // and Selected for item selection, so renaming them stops these states from
                    // applying.
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState
                        {
                            Name = "Normal",
                            Setters =
                            {
                                new Setter
                                {
                                    TargetName = "Title",
                                    Property = VisualElement.StyleProperty,
                                    Value = new DynamicResource("18SpecificColorRegularLabelStyle")
                                },
                                new Setter
                                {
                                    TargetName = "BackgroundFrame",
                                    Property = VisualElement.BackgroundColorProperty,
                                    Value = new DynamicResource("ItemCommonBackgroundColor")
                                }
                            }
                        },
                        new VisualState
                        {
                            Name = "Selected",
                            Setters =
                            {
                                new Setter
                                {
                                    // Each setter changes only the element registered under its
                                    // TargetName.
                                    TargetName = "Title",
                                    Property = VisualElement.StyleProperty,
                                    Value = new DynamicResource("18ButtonTextColorRegularLabelStyle")
                                },
                                new Setter
                                {
                                    TargetName = "BackgroundFrame",
                                    Property = VisualElement.BackgroundColorProperty,
                                    Value = new Binding(
                                        "CustomerProvider.ToolbarColor",
                                        BindingMode.OneTime,
                                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BuysHistoryViewModel)))
                                }
                            }
                        }
                    }
                }
            });

            var tapGestureRecognizer = new TapGestureRecognizer();
            // All items share one handler, and the tapped root is its sender.
            tapGestureRecognizer.Tapped += MonthRootItem_Tapped;
            root.GestureRecognizers.Add(tapGestureRecognizer);

            var grid = new Grid();
            // The frame is added before the title, so it is drawn underneath it in the grid's
            // single cell.
            grid.Children.Add(backgroundFrame);
            grid.Children.Add(title);
            root.Children.Add(grid);

            return root;
        }
    }
}
