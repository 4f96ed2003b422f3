/*
 * Prints an equation view model as a landscape fixed document, splitting its condition tree and
 * output list over as many pages as needed. Print gathers page geometry from the print dialog and
 * queue, then calls PrintPage repeatedly; each call lays out a fresh page and records in
 * NextPrintElement where the next page resumes, returning false once the last outputs are placed.
 * Rows are added one at a time and IsFitVertically measures the whole page after each; on overflow
 * RemoveRow drops that row and AddPage closes the page. GetNextConditionOrOperation supplies
 * condition rows in depth-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Matrix.Common;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicEquationPrinter : PrinterBase
    {
        /// <summary>
        /// Equation, NextPrintElement, Origin, Size and Document are set in Print and read by every
        /// PrintPage call, so PrintPage depends on Print having filled them first.
        /// </summary>
        private NetLogicEquationViewModel Equation { get; set; }

        /// <summary>
        /// Resume point across pages: a condition or group continues the conditions table, while an
        /// output skips straight to the actions table at that output.
        /// </summary>
        private object NextPrintElement { get; set; }

        private Point Origin { get; set; }

        private Size Size { get; set; }

        private FixedDocument Document { get; set; }

        public void Print(NetLogicEquationViewModel equation)
        {
            Equation = equation;
            var dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = PageOrientation.Landscape;

            // A cancelled or closed dialog gives false or null, and nothing is printed.
            bool? answer = dialog.ShowDialog();
            if (!answer.GetValueOrDefault())
            {
                return;
            }

            Document = new FixedDocument();
            // Page size comes from the dialog's printable area, while Origin and Size below come
            // from the queue's imageable area.
            Document.DocumentPaginator.PageSize = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);

            PageImageableArea paper = dialog.PrintQueue.GetPrintCapabilities().PageImageableArea;

            // Without imageable-area data no pages are built and nothing is sent to the printer.
            if (paper != null)
            {
                // Origin and extent are read crosswise, height into X and width and width into Y
                // and height, in line with the landscape ticket set above.
                Origin = new Point(paper.OriginHeight, paper.OriginWidth);
                Size = new Size(paper.ExtentHeight, paper.ExtentWidth);
                // First throws on an empty equation tree; otherwise printing starts from its first
                // item.
                NextPrintElement = Equation.EquationTree.First();

                // All work happens in PrintPage, which adds one page per call and returns true
                // while more remain.
                do
                {
                }
                while (PrintPage());

                dialog.PrintDocument(Document.DocumentPaginator, "Workstation Equation");
            }
        }

        private bool PrintPage()
        {
            // Every page gets a new container that repeats the name, comments and summary, so each
            // page leaves the same room for rows.
            var contents = new StackPanel
                           {
                               Width = Size.Width,
                               FlowDirection =
                                   TranslatorProvider.Current.IsRightToLeft
                                       ? FlowDirection.RightToLeft
                                       : FlowDirection.LeftToRight
                           };
            FixedPage.SetLeft(contents, Origin.X);
            FixedPage.SetTop(contents, Origin.Y);

            contents.Children.Add(new TextBlock
                                  {
                                      Text = Equation.Name,
                                      Margin = new Thickness(5, 0, 0, 0),
                                      FontSize = 18,
                                      FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                                  });

            contents.Children.Add(new TextBlock
                                  {
                                      Text = Equation.Comments,
                                      TextWrapping = TextWrapping.Wrap,
                                      Margin = new Thickness(5, 0, 0, 0),
                                      FontSize = 14,
                                      FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                                  });

            contents.Children.Add(new TextBlock
                                  {
                                      Text = Equation.ConditionSummary,
                                      TextWrapping = TextWrapping.Wrap,
                                      Margin = new Thickness(5, 20, 0, 0),
                                      FontSize = 14,
                                      FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                                      
                                  });

            // The conditions table appears only while the resume point lies in the tree; once
            // paging has moved on to outputs, later pages hold only actions.
            if (NextPrintElement is NetLogicConditionViewModel
                || NextPrintElement is NetLogicOperationGroupViewModel)
            {
                contents.Children.Add(new TextBlock
                                      {
                                          Text = "Conditions".Translate(),
                                          Margin = new Thickness(5,
                                                                 20,
                                                                 0,
                                                                 0),
                                          FontSize = 16,
                                          FontWeight = FontWeights.Bold,
                                          FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
                                      });

                var grid = new Grid
                           {
                               MaxWidth = contents.Width
                           };
                contents.Children.Add(grid);
                grid.RowDefinitions.Add(new RowDefinition());

                var headers = new[]
                              {
                                  "Condition".Translate(),
                                  "Network".Translate(),
                                  "Node".Translate(),
                                  "Point Address".Translate(),
                                  "Point Type".Translate(),
                                  "Event Status".Translate()
                              };

                for (int i = 0; i < headers.Length; i++)
                {
                    SetCellValue(grid,
                                 headers[i],
                                 i,
                                 0);
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                }

                object current = NextPrintElement;
                int rowIndex = 1;

                // Rows follow depth-first order, indented 20 units per Depth level; a condition at
                // depth 2 gets 40 units of left padding.
                do
                {
                    grid.RowDefinitions.Add(new RowDefinition());

                    if (current is NetLogicConditionViewModel condition)
                    {
                        SetCellValue(grid,
                                     condition.Name,
                                     0,
                                     rowIndex,
                                     condition.Depth * 20);

                        SetCellValue(grid,
                                     condition.Network?.Name ?? string.Empty,
                                     1,
                                     rowIndex);

                        SetCellValue(grid,
                                     condition.Node?.Name ?? string.Empty,
                                     2,
                                     rowIndex);

                        SetCellValue(grid,
                                     condition.Device?.Name ?? string.Empty,
                                     3,
                                     rowIndex);

                        SetCellValue(grid,
                                     condition.DeviceType?.Name ?? string.Empty,
                                     4,
                                     rowIndex);

                        // A normal status shows when one is set and the off-normal choice is not
                        // applicable; otherwise a missing, Any or not-applicable off-normal status
                        // prints as Any Off-Normal Event, and any other prints its name with that
                        // phrase as fallback.
                        string status = (condition.NormalStatus != null && (condition.OffnormalStatus?.IsNotApplicable ?? false))
                                            ? condition.NormalStatus?.Name ?? string.Empty
                                            : (condition.OffnormalStatus?.IsAny ?? true)
                                                || (condition.OffnormalStatus?.IsNotApplicable ?? false)
                                                ? "Any Off-Normal Event".Translate()
                                                : condition.OffnormalStatus.Name.DefaultIfEmpty("Any Off-Normal Event".Translate());

                        SetCellValue(grid,
                                     status,
                                     5,
                                     rowIndex);
                    }
                    else
                    {
                        var operatorItem = (NetLogicOperationGroupViewModel)current;
                        // Group rows span all six columns and show only their name.
                        SetCellValue(grid, operatorItem.Name, 0, rowIndex, operatorItem.Depth * 20).SetValue(Grid.ColumnSpanProperty, 6);
                    }

                    // The first row on a page is exempt from the fit check, so every page advances
                    // by at least one row even when that row alone overflows, which keeps the
                    // paging loop from repeating the same page.
                    if (current != NextPrintElement
                        && !IsFitVertically(contents))
                    {
                        // The overflowing row moves to the next page and becomes its resume point.
                        RemoveRow(grid, rowIndex);
                        NextPrintElement = current;
                        AddPage(Document, contents);
                        return true;
                    }

                    rowIndex++;
                }
                while ((current = GetNextConditionOrOperation((NetLogicEquationTreeItemViewModel)current)) != null);
            }

            // The actions heading and table follow on every page whose conditions did not
            // overflow, including the page where the conditions end.
            contents.Children.Add(new TextBlock
            {
                Text = "Actions".Translate(),
                Margin = new Thickness(5,
                                       20,
                                       0,
                                       0),
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont)
            });

            var outputGrid = new Grid
                             {
                                 MaxWidth = contents.Width
                             };
            contents.Children.Add(outputGrid);
            outputGrid.RowDefinitions.Add(new RowDefinition());

            var headerss = new[]
                          {
                              "Network".Translate(),
                              "Node".Translate(),
                              "Point Address".Translate(),
                              "Point Type".Translate(),
                              "Action".Translate(),
                              "Tracking".Translate(),
                              "Multiple Use".Translate()
                          };

            for (int i = 0; i < headerss.Length; i++)
            {
                SetCellValue(outputGrid,
                             headerss[i],
                             i,
                             0);
                outputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }

            // Resumes at a stored output; otherwise, whether conditions just ended on this page or
            // the resume point is something else, it starts from the first output, and with no
            // outputs the table keeps only its header row.
            NetLogicOutputViewModel output = NextPrintElement as NetLogicOutputViewModel ?? Equation.Outputs.FirstOrDefault();
            int outputRowIndex = 1;

            while (output != null)
            {
                outputGrid.RowDefinitions.Add(new RowDefinition());

                SetCellValue(outputGrid,
                             output.Network?.Name ?? string.Empty,
                             0,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.Node?.Name ?? string.Empty,
                             1,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.Device?.Name ?? string.Empty,
                             2,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.DeviceType?.Name ?? string.Empty,
                             3,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.Action?.Name ?? string.Empty,
                             4,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.IsTracking ? "Yes".Translate() : "No".Translate(),
                             5,
                             outputRowIndex);

                SetCellValue(outputGrid,
                             output.IsMultiUse ? "Yes".Translate() : "No".Translate(),
                             6,
                             outputRowIndex);

                // The same first-row exemption applies; a page that resumed mid-conditions keeps a
                // condition as its resume point, so even its first output can be moved to the next
                // page.
                if (output != NextPrintElement
                    && !IsFitVertically(contents))
                {
                    RemoveRow(outputGrid, outputRowIndex);
                    NextPrintElement = output;
                    AddPage(Document, contents);
                    return true;
                }

                outputRowIndex++;

                // The walk stops after the last output; otherwise the next one is found by its
                // position in Outputs.
                if (output == Equation.Outputs.Last())
                {
                    break;
                }

                output = Equation.Outputs[Equation.Outputs.IndexOf(output) + 1];
            }

            // Reaching here means every remaining output fit, so this is the final page.
            AddPage(Document, contents);
            return false;
        }

        private static void AddPage(FixedDocument doc, StackPanel pageElementContainer)
        {
            // The page takes the paginator size, while the container inside sits at the
            // imageable-area origin set in PrintPage.
            var page = new FixedPage
                       {
                           Width = doc.DocumentPaginator.PageSize.Width,
                           Height = doc.DocumentPaginator.PageSize.Height
                       };
            page.Children.Add(pageElementContainer);

            var pageContent = new PageContent();
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(page);
            doc.Pages.Add(pageContent);
        }

        private bool IsFitVertically(Panel contentContainer)
        {
            const double Padding = 60;

            // Layout is forced at the page size so that ActualHeight holds real values for the sum
            // below.
            contentContainer.Measure(Size);
            contentContainer.Arrange(new Rect(Size));
            contentContainer.UpdateLayout();

            // The 60-unit allowance is added once, and child margins are not part of ActualHeight;
            // e.g. children of 30, 20, 20 and 500 units total 630 against a height of 600 and
            // fail.
            double height = Padding;

            foreach (FrameworkElement child in contentContainer.Children)
            {
                height += child.ActualHeight;
            }

            return height <= Size.Height;
        }

        /// <summary>
        /// Returns the border rather than the text block because the border is the grid child that
        /// carries row, column and span; the panel must be a Grid for these attached values to
        /// place it.
        /// </summary>
        private static FrameworkElement SetCellValue(Panel grid, string value, int columnIndex, int rowIndex, double leftPadding = 0)
        {
            var textBlock = new TextBlock
                            {
                                Text = value,
                                TextTrimming = TextTrimming.CharacterEllipsis,
                                FontFamily = new FontFamily(TranslatorProvider.Current.DefaultFont),
                                FontSize = 14,
                                Padding = new Thickness(leftPadding, 0, 0, 0),
                                Margin = new Thickness(5)
                            };

            var border = new Border
                         {
                             BorderBrush = Brushes.Black,
                             BorderThickness = new Thickness(0.3),
                             Child = textBlock
                         };

            border.SetValue(Grid.RowProperty, rowIndex);
            border.SetValue(Grid.ColumnProperty, columnIndex);
            grid.Children.Add(border);

            return border;
        }

        private static void RemoveRow(Grid grid, int row)
        {
            // Callers pass only the row they just added, so no later row index shifts; its cells
            // are collapsed, which takes them out of layout, rather than removed from the grid.
            grid.RowDefinitions.RemoveAt(row);

            foreach (var child in grid.Children)
            {
                if (Grid.GetRow((UIElement)child) == row)
                {
                    ((UIElement)child).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Depth-first successor in the view-model tree; for Root[G1[A, B], C], starting at Root,
        /// the order is Root, G1, A, B, C, then null.
        /// </summary>
        private static NetLogicEquationTreeItemViewModel GetNextConditionOrOperation(NetLogicEquationTreeItemViewModel current)
        {
            if (current is NetLogicConditionViewModel condition)
            {
                // A condition moves to its next sibling, else to the next sibling of the nearest
                // ancestor group that has one.
                NetLogicEquationTreeItemViewModel nextSibling = condition.NextSibling;

                if (nextSibling != null)
                {
                    return nextSibling;
                }

                NetLogicOperationGroupViewModel parent = condition.OperationGroup;
                // The climb stops below the root group, which has no Parent, so reaching the root
                // ends the walk with null.
                while (parent?.Parent != null)
                {
                    nextSibling = parent.NextSibling;

                    if (nextSibling != null)
                    {
                        return nextSibling;
                    }

                    parent = parent.Parent;
                }

                return null;
            }

            var operationGroup = (NetLogicOperationGroupViewModel)current;

            // A group leads to its first child; an empty group climbs like a condition, but
            // starting from the group itself.
            if (operationGroup.Children.Count > 0)
            {
                return operationGroup.Children.First();
            }

            NetLogicOperationGroupViewModel parentGroup = operationGroup;
            while (parentGroup?.Parent != null)
            {
                NetLogicEquationTreeItemViewModel nextOperationGroupSibling = parentGroup.NextSibling;

                if (nextOperationGroupSibling != null)
                {
                    return nextOperationGroupSibling;
                }

                parentGroup = parentGroup.Parent;
            }

            return null;
        }
    }
}
