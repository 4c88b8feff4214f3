/*
 * Builds in code a dialog listing document numbers to copy. Print sends the selected number, and
 * Print all sends every number in list order, one copy at a time. A failed copy is logged and
 * shown in a message box, and Print all moves on to the next number. The dialog stays open after
 * printing until it is cancelled or closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.DatecsCashRegisters.Service;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Windows.View
{
    /// <summary>
    /// Окно печати копий фискальных документов заказа: выбранного или всех
    /// </summary>
    internal sealed class WindowPrintOrderDocuments : Window
    {
        private readonly ListBox _documents = new ListBox();

        public WindowPrintOrderDocuments(IList<int> documentNumbers)
        {
            Title = Resource.PrintCopyButtonName;
            Width = 300;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            foreach (var documentNumber in documentNumbers)
            {
                _documents.Items.Add(documentNumber);
            }
            // With an empty list nothing is selected, so Print does nothing and Print all loops
            // over nothing.
            if (documentNumbers.Count > 0)
            {
                _documents.SelectedIndex = 0;
            }

            var print = new Button { Content = Resource.PrintReportButtonName, IsDefault = true };
            print.Click += (sender, args) =>
            {
                // The pattern check also covers the case of no selection, where SelectedItem is
                // null.
                if (_documents.SelectedItem is int documentNumber)
                {
                    Print(documentNumber);
                }
            };
            var printAll = new Button { Content = Resource.PrintAllReportsButtonName };
            printAll.Click += (sender, args) =>
            {
                // Iterates the list passed to the constructor, not the list box, so the current
                // selection does not matter.
                foreach (var documentNumber in documentNumbers)
                {
                    Print(documentNumber);
                }
            };
            var cancel = new Button { Content = Resource.ButtonTextCancel, IsCancel = true };
            cancel.Click += (sender, args) => Close();

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new Label { Content = Resource.PrintReportsHeadLabelName });
            panel.Children.Add(_documents);
            panel.Children.Add(print);
            panel.Children.Add(printAll);
            panel.Children.Add(cancel);
            Content = panel;
        }

        private static void Print(int documentNumber)
        {
            // Catching here keeps one failed copy from aborting Print all and from letting an
            // exception escape the click handler.
            try
            {
                DatecsCashRegister.PrintCopyOfDocument(documentNumber);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error($"{nameof(WindowPrintOrderDocuments)} :: {Resource.CommandUnSuccessfulString} {documentNumber}", e);
                MessageBox.Show(e.Message, Resource.DatecsFiscalDriverPluginString);
            }
        }
    }
}
