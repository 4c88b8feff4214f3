/*
 * Builds in code a dialog that picks a periodic report type and a from/to range. The combo box
 * lists the TypeReport values in declaration order. Generate stores the choice in Result and
 * closes. Cancel or closing the window leaves Result at its default, with both strings null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Resources;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Windows.View
{
    /// <summary>
    /// Окно выбора периодического отчета: тип отчета и диапазон (даты или номера)
    /// </summary>
    internal sealed class WindowUsers : Window
    {
        internal enum TypeReport
        {
            MonthlyReportByDateRange,
            ReportByNumber,
            ReportByNumberRange,
            ZReportByDateRange,
            XReportByDateRange,
            InvoicesReportByDateRange,
            FiscalReportByDateRange
        }

        private readonly ComboBox _reportTypes = new ComboBox();
        private readonly TextBox _from = new TextBox();
        private readonly TextBox _to = new TextBox();

        /// <summary>
        /// Выбранный отчет и диапазон; пустой диапазон - окно закрыто без выбора.
        /// </summary>
        public (TypeReport, string, string) Result { get; private set; }

        public WindowUsers()
        {
            Title = Resource.PrintPeriodicReport;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            foreach (var typeReport in Enum.GetValues(typeof(TypeReport)).Cast<TypeReport>())
            {
                // A missing resource string falls back to the enum name, so each value always gets
                // an item.
                _reportTypes.Items.Add(Resource.ResourceManager.GetString(typeReport.ToString()) ?? typeReport.ToString());
            }
            _reportTypes.SelectedIndex = 0;

            var generate = new Button { Content = Resource.ButtonGenerateReport, IsDefault = true };
            generate.Click += (sender, args) =>
            {
                // The selected index is cast straight to TypeReport. This holds only because the
                // items were added in enum order and the values run 0 to 6 with no gaps; e.g. the
                // third item gives ReportByNumberRange. The range texts are trimmed but not
                // checked.
                Result = ((TypeReport)_reportTypes.SelectedIndex, _from.Text.Trim(), _to.Text.Trim());
                Close();
            };
            var cancel = new Button { Content = Resource.ButtonTextCancel, IsCancel = true };
            cancel.Click += (sender, args) => Close();

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new Label { Content = Resource.LabelTextSelectReportType });
            panel.Children.Add(_reportTypes);
            panel.Children.Add(new Label { Content = Resource.LabelFromNumberName });
            panel.Children.Add(_from);
            panel.Children.Add(new Label { Content = Resource.LabelToNumberName });
            panel.Children.Add(_to);
            panel.Children.Add(generate);
            panel.Children.Add(cancel);
            Content = panel;
        }
    }
}
