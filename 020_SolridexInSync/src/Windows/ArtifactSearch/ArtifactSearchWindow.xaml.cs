/*
 * Builds the search window's controls at runtime from a searching configuration. There are
 * editable criterion inputs laid out in two label/input column pairs, a strip of read-only
 * criteria filled from the recording job, and result grid columns bound by field hash.
 * ApplySearchConfiguration runs these three steps and adds one criterion view model per editable
 * criterion to the given view model. IncludeCheckBoxes then sets how rows respond: either a
 * leading checkbox column with Space toggling, or double-click applying the result. Commands are
 * taken from the window's DataContext, not from the view model passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Solridex.InSync.Subsystems.Database.Entities;
using Solridex.InSync.HeaderConfigurations;
using Solridex.InSync.ValueConverters;
using Solridex.InSync.Wpf.ValueConverters;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.Model.HeaderConfiguration;
using Solridex.Model.HeaderConfiguration.FieldVisitors;
using Solridex.Model.HeaderConfiguration.Searching;
using Solridex.WpfPatterns;
using Solridex.WpfPatterns.AttachedProperties;

namespace Solridex.InSync.Windows.ArtifactSearch
{
    public partial class ArtifactSearchWindow
    {
        public ArtifactSearchWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title falls back to plain "Search" when no target label is found; a label of
        /// "Invoice" gives "Invoice Search". The populate calls rebuild their grids, so the data
        /// grid's columns are replaced here.
        /// </summary>
        public void ApplySearchConfiguration(ArtifactSearchViewModel viewModel, RecordingControllerViewModel job, SearchingConfiguration searchConfiguration, Labels clientLabels, List<QueryParameterFieldData> initialCriteria)
        {
            var searchTargetDisplayName = App.GetSearchTargetLabel(searchConfiguration.Target, clientLabels, false);
            Title = searchTargetDisplayName == null ? "Search" : string.Format("{0} Search", searchTargetDisplayName);
            PopulateCriteriaControls(viewModel, searchConfiguration, clientLabels, initialCriteria);
            PopulateReadOnlyCriteriaControls(viewModel, job, searchConfiguration, clientLabels);
            PopulateDataGridColumns(viewModel, searchConfiguration, clientLabels);
        }

        private void PopulateCriteriaControls(ArtifactSearchViewModel viewModel, SearchingConfiguration searchConfiguration, Labels clientLabels, List<QueryParameterFieldData> initialCriteria)
        {
            // Returning here leaves the criteria grid's previous children and definitions in
            // place, because the clearing below has not run yet.
            if (searchConfiguration.Criteria == null)
            {
                return;
            }
            var fieldLabelVisitor = new InSyncLabelFieldVisitor(clientLabels);
            gridCriteriaControls.Children.Clear();
            gridCriteriaControls.RowDefinitions.Clear();
            gridCriteriaControls.ColumnDefinitions.Clear();
            // There are four columns: label, stretching input, label, stretching input, so
            // criteria fill two side-by-side pairs.
            gridCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var row = 0;
            var column = 0;
            // Rows in the left pair, rounded up. With 5 criteria: (5 + 1) / 2 = 3, so three go
            // left and two go right. With 4 it is 2 and 2, and with 0 no rows are added.
            var columnPairSplit = (searchConfiguration.Criteria.Count + 1) / 2;
            foreach (var index in Enumerable.Range(0, columnPairSplit))
            {
                gridCriteriaControls.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            }
            foreach (var criterion in searchConfiguration.Criteria)
            {
                ArtifactSearchCriterionViewModel criterionViewModel;
                // The label visitor turns the field into display text and receives the configured
                // label as an extra argument.
                var text = criterion.Field.ApplyVisitor(fieldLabelVisitor, criterion.Label);
                var label = new Label
                {
                    Content = text,
                    Padding = new Thickness(5, 5, 5, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                };
                // The starting value is the data of the first initial criterion whose field equals
                // this one. It is null when no list is given or nothing matches.
                var data = initialCriteria != null ? initialCriteria.Where(i => i.Field.Equals(criterion.Field)).Select(i => i.Data).FirstOrDefault() : null;

                UIElement control;
                switch (criterion.Type)
                {
                    case FieldDataType.String:
                    {
                        var textBox = new TextBox
                        {
                            Padding = new Thickness(3),
                            Margin = new Thickness(0, 5, 0, 0)
                        };
                        var textCriterionViewModel = new ArtifactSearchTextCriterionViewModel(criterion.Field);
                        textBox.DataContext = textCriterionViewModel;
                        // PropertyChanged pushes each keystroke into the view model at once, so
                        // validity tracks the text as it is typed.
                        var textBinding = new Binding("Value") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        BindingOperations.SetBinding(textBox, TextBox.TextProperty, textBinding);
                        // A text criterion counts as valid only when it is non-empty. The handler
                        // is attached before the initial value is assigned, so a prefilled value
                        // also sets IsValid.
                        textCriterionViewModel.PropertyChanged += (a, b) =>
                        {
                            textCriterionViewModel.IsValid = !String.IsNullOrEmpty(textCriterionViewModel.Value);
                        };
                        // Initial data of another kind than TextData is ignored, and the box
                        // starts empty.
                        var textData = data as TextData;
                        if (textData != null)
                        {
                            textCriterionViewModel.Value = textData.Data;
                        }
                        criterionViewModel = textCriterionViewModel;
                        control = textBox;
                        break;
                    }
                    case FieldDataType.Date:
                    {
                        var datePicker = new DatePicker
                        {
                            Margin = new Thickness(0, 5, 0, 0),
                        };
                        var dateCriterionViewModel = new ArtifactSearchDateCriterionViewModel(criterion.Field);
                        datePicker.DataContext = dateCriterionViewModel;
                        var dateBinding = new Binding("Value") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        BindingOperations.SetBinding(datePicker, DatePicker.SelectedDateProperty, dateBinding);
                        // The search command is resolved once, here, from the window's DataContext
                        // at build time. A later change of DataContext does not reach this
                        // handler.
                        var searchBinding = new Binding("SearchCommand") { Source = DataContext };
                        var searchCommand = searchBinding.GetValue<ICommand>();
                        // Enter in the date picker runs the search when the command allows it, the
                        // same as pressing a search button.
                        datePicker.PreviewKeyUp += (sender, keyEventArgs) =>
                        {
                            if (keyEventArgs.Key == Key.Return && searchCommand.CanExecute(null))
                            {
                                searchCommand.Execute(null);
                            }
                        };
                        dateCriterionViewModel.PropertyChanged += (a, b) =>
                        {
                            // A date criterion is valid only while a date is selected.
                            dateCriterionViewModel.IsValid = dateCriterionViewModel.Value.HasValue;
                        };
                        var dateData = data as DateData;
                        if (dateData != null)
                        {
                            dateCriterionViewModel.Value = dateData.Data;
                        }
                        criterionViewModel = dateCriterionViewModel;
                        control = datePicker;
                        break;
                    }
                    default:
                    {
                        // Any other type ends the whole build. Criterion view models and controls
                        // added for earlier criteria stay in place.
                        throw new InvalidOperationException("Unsupported search configuration field type: " + criterion.Type);
                    }
                }
                viewModel.Criteria.Add(criterionViewModel);

                // Once the left pair holds columnPairSplit entries, placement moves to the right
                // pair from row 0. With 5 criteria, the fourth lands at column 2, row 0, and the
                // fifth at column 2, row 1.
                if (row >= columnPairSplit)
                {
                    column += 2;
                    row = 0;
                }
                Grid.SetRow(label, row);
                Grid.SetColumn(label, column);
                Grid.SetRow(control, row);
                // The input sits in the column just right of its label within the same pair.
                Grid.SetColumn(control, 1 + column);
                row++;
                gridCriteriaControls.Children.Add(label);
                gridCriteriaControls.Children.Add(control);
            }
        }

        private void PopulateReadOnlyCriteriaControls(ArtifactSearchViewModel viewModel, RecordingControllerViewModel job, SearchingConfiguration searchConfiguration, Labels clientLabels)
        {
            // With no read-only criteria, the read-only grid is left as it was.
            if (searchConfiguration.ReadOnlyCriteria == null)
            {
                return;
            }
            var fieldLabelVisitor = new InSyncLabelFieldVisitor(clientLabels);
            // Read-only values come from the recording job through this visitor, not from the
            // search view model.
            var fieldDataVisitor = new PullReadOnlyStringFieldVisitor(job);
            gridReadOnlyCriteriaControls.Children.Clear();
            gridReadOnlyCriteriaControls.RowDefinitions.Clear();
            gridReadOnlyCriteriaControls.ColumnDefinitions.Clear();
            // There are two rows: labels on top and their values directly beneath, with one column
            // per read-only criterion.
            gridReadOnlyCriteriaControls.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridReadOnlyCriteriaControls.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var column = 0;
            foreach (var readOnlyCriterion in searchConfiguration.ReadOnlyCriteria)
            {
                var text = readOnlyCriterion.Field.ApplyVisitor(fieldLabelVisitor, readOnlyCriterion.Label);
                var label = new Label
                {
                    Content = text,
                    Padding = new Thickness(5, 5, 5, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left,
                };
                UIElement control;
                switch (readOnlyCriterion.Type)
                {
                    // Every read-only type is shown as a non-editable text box holding the string
                    // the data visitor pulls for that field.
                    default:
                    {
                        var textBox = new TextBox
                        {
                            Padding = new Thickness(3),
                            Margin = new Thickness(5, 5, 5, 0),
                            IsReadOnly = true,
                            Text = readOnlyCriterion.Field.ApplyVisitor(fieldDataVisitor),
                        };
                        control = textBox;
                        break;
                    }
                }

                gridReadOnlyCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The label and value share the criterion's column index, which advances by one
                // per criterion.
                Grid.SetColumn(label, column);
                Grid.SetRow(label, 0);
                gridReadOnlyCriteriaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                Grid.SetColumn(control, column);
                Grid.SetRow(control, 1);
                column ++;
                gridReadOnlyCriteriaControls.Children.Add(label);
                gridReadOnlyCriteriaControls.Children.Add(control);
            }
        }

        private void PopulateDataGridColumns(ArtifactSearchViewModel viewModel, SearchingConfiguration searchConfiguration, Labels clientLabels)
        {
            // Columns are always rebuilt from scratch. This also removes any checkbox column added
            // earlier, so IncludeCheckBoxes has to follow this method.
            dataGrid.Columns.Clear();
            var fieldLabelVisitor = new InSyncLabelFieldVisitor(clientLabels);
            var fieldHashVisitor = new StringHashFieldVisitor();

            foreach (var column in searchConfiguration.Columns)
            {
                var dataGridTextColumn = new DataGridTextColumn {IsReadOnly = true};
                var columnHash = column.Field.ApplyVisitor(fieldHashVisitor);
                // Each cell binds to the row item's FieldValues indexer, keyed by the field's
                // hash. A hash of "abc" gives the path "FieldValues[abc]".
                var columnHashText = string.Format("FieldValues[{0}]", columnHash);
                var binding = new Binding(columnHashText);

                // Only Date and DateTime columns get a converter to format the value as text.
                // Other types are shown as the bound value.
                switch (column.Type)
                {
                    case FieldDataType.Date:
                        binding.Converter = new DateTimeStringValueConverter();
                        break;
                    case FieldDataType.DateTime:
                        binding.Converter = new DateTimeOffsetStringValueConverter();
                        break;
                }

                dataGridTextColumn.Binding = binding;
                dataGridTextColumn.Header = column.Field.ApplyVisitor(fieldLabelVisitor,column.Label);
                // The binding path is also recorded on the column through the Tag attached
                // property.
                Solridex.WpfPatterns.AttachedProperties.Tag.SetText(dataGridTextColumn, columnHashText);
                dataGrid.Columns.Add(dataGridTextColumn);
            }
        }

        public void IncludeCheckBoxes(bool includeCheckboxes)
        {
            // A row style is created when the grid has none, so the event setters below always
            // have a style to go into.
            var rowStyle = dataGrid.RowStyle;
            if (rowStyle == null)
            {
                rowStyle = new Style(typeof(DataGridRow));
                dataGrid.RowStyle = rowStyle;
            }

            if (includeCheckboxes)
            {
                var toggleFactory = new FrameworkElementFactory(typeof(CheckBox));
                // Each checkbox binds two-way to the row item's IsChecked and updates on every
                // click.
                toggleFactory.SetValue(CheckBox.IsCheckedProperty, new Binding("IsChecked")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                // A checkbox that cannot take focus leaves keyboard focus on the row, where the
                // Space key binding from DataGridRow_Loaded applies.
                toggleFactory.SetValue(CheckBox.FocusableProperty, false);

                var cellTemplate = new ItemContainerTemplate();
                cellTemplate.VisualTree = toggleFactory;

                var toggleCheckBoxColumn = new DataGridTemplateColumn
                {
                    IsReadOnly = true,
                    CanUserReorder = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    CellTemplate = cellTemplate,
                };

                // Inserting at index 0 puts the checkbox column to the left of every configured
                // column.
                dataGrid.Columns.Insert(0, toggleCheckBoxColumn);
                dataGrid.RowStyle.Setters.Add(new EventSetter(LoadedEvent, new RoutedEventHandler(DataGridRow_Loaded)));
            }
            else
            {
                // Without checkboxes, a row is chosen by double-clicking it.
                dataGrid.RowStyle.Setters.Add(new EventSetter(MouseDoubleClickEvent, new MouseButtonEventHandler(DataGridRow_MouseDoubleClick)));
            }
        }

        /// <summary>
        /// Runs for each row as it loads and binds Space on that row to the window DataContext's
        /// ToggleChecked command. Rows that are not DataGridRow are skipped.
        /// </summary>
        private void DataGridRow_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGridRow = sender as DataGridRow;
            if (dataGridRow == null)
            {
                return;
            }

            var rowSpaceKeyBinding = new KeyBinding();
            rowSpaceKeyBinding.Key = Key.Space;
            BindingOperations.SetBinding(rowSpaceKeyBinding,
                KeyBinding.CommandProperty, new Binding("ToggleChecked") { Source = DataContext });
            dataGridRow.InputBindings.Add(rowSpaceKeyBinding);
        }

        private void ToggleIsChecked(DataGridRow row)
        {
            var viewModel = row.DataContext as ArtifactSearchRowViewModel;
            viewModel.IsChecked = !viewModel.IsChecked;
        }

        /// <summary>
        /// Resolves ApplyResult from the window's DataContext on each double-click and runs it only
        /// when present and executable. Any exception from resolving or running it is caught and
        /// discarded, so the window stays as it was.
        /// </summary>
        private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var command = new Binding("ApplyResult") { Source = DataContext }.GetValue<ICommand>();
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Keeps the current selection when there is one; otherwise focus goes to the first row of
        /// the results.
        /// </summary>
        public async System.Threading.Tasks.Task SetFocusToSearchResultsAsync(ArtifactSearchViewModel viewModel)
        {
            if (viewModel.SelectedResult != null)
            {
                await dataGrid.SetFocusToItemAsync(viewModel.SelectedResult);
            }
            else
            {
                await dataGrid.SetFocusToFirstItemAsync();
            }
        }
        
        /// <summary>
        /// With no results, focus goes to the first focusable element in the criteria grid. WPF
        /// labels are not focusable by default, so this is normally an input control. With results,
        /// focus goes to the result grid.
        /// </summary>
        public async System.Threading.Tasks.Task SetDefaultFocusAsync(ArtifactSearchViewModel viewModel)
        {
            if (viewModel.Results == null || viewModel.Results.Count == 0)
            {
                // no results attempt to set focus to search criteria
                var focusableControls = gridCriteriaControls.GetChildrenOfType<UIElement>();
                if (focusableControls == null)
                {
                    return;
                }

                // No focusable element, for example when no criteria were built, leaves focus
                // unchanged.
                var control = focusableControls.FirstOrDefault(i => i.Focusable);
                if (control == null)
                {
                    return;
                }

                control.Focus();
            }
            else
            {
                await SetFocusToSearchResultsAsync(viewModel);
            }
        }
    }
}
