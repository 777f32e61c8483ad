/*
 * Shows a searchable list of journal entries as cards, six per page and two per row, and lets the
 * user open the owner's customer page by clicking the owner name. A search or a page change resets
 * or moves `page` and then calls FillGrid. FillGrid re-runs the search, recomputes `lastPage`,
 * shows or hides the paging controls and rebuilds every card. The owner's customer id travels
 * inside each owner TextBlock's Name until the click handler reads it back into staticData.Id.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using Repository;
using System;

namespace Klinik.Menu
{
    public partial class JournalSearch : UserControl
    {
        /// <summary>
        /// Cursor saved when the pointer enters an owner name, so it can be restored when the
        /// pointer leaves.
        /// </summary>
        private Cursor cur;
        /// <summary>
        /// Results of the latest search, replaced on every FillGrid call.
        /// </summary>
        private List<tblJournalReturn> journals = new List<tblJournalReturn>();
        /// <summary>
        /// Zero-based page index; FillGrid shows it plus one.
        /// </summary>
        private int page = 0;
        /// <summary>
        /// Number of pages of six, set by FillGrid and used to stop btnNextPage at the end.
        /// </summary>
        private int lastPage;

        public JournalSearch()
        {
            InitializeComponent();
            // The grid is filled once at construction with whatever text the search box holds
            // then.
            this.FillGrid();
        }

        private void btnBack(object sender, RoutedEventArgs e)
        {
            Switcher.Switch(new Default());
        }

        private void Wrapper_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wrapper.Focus();
        }

        private void btnSearchJournals_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts on the first page.
            page = 0;
            this.FillGrid();
        }

        private void FillGrid()
        {
            journalFactory jf = new journalFactory();
            // The search runs again on every call, paging included, so paging also picks up any
            // edit to the search box text.
            journals = jf.SearchJournals(txtJournalSearch.Text);

            int j = 0; int i = 0;
            // Index of the first journal on this page; page 2 (index 1) starts at journal 6.
            int lp = page * 6;

            // Rounds the page count up: 13 journals give 13 / 6 = 2, remainder 1, so 3 pages.
            lastPage = journals.Count / 6;
            if (journals.Count % 6 > 0)
            {
                lastPage++;
            }

            // Paging controls appear only when there is more than one page's worth of results.
            if (journals.Count > 6)
            {
                txtPages.Text = "Side: " + (page + 1) + "/" + lastPage;
                btnPrevPage.Visibility = System.Windows.Visibility.Visible;
                btnNextPage.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtPages.Text = "";
                btnPrevPage.Visibility = System.Windows.Visibility.Hidden;
                btnNextPage.Visibility = System.Windows.Visibility.Hidden;
            }

            searchGrid.Children.Clear();

            // Builds at most six cards; `i` is the card's column and `j` its row in searchGrid.
            for (int k = lp; k < lp + 6 && k < journals.Count; k++)
            {
                Border b = new Border();
                b.BorderBrush = new SolidColorBrush(Colors.Black);
                b.BorderThickness = new Thickness(1);

                b.Width = 500;
                b.Height = 180;

                b.Padding = new Thickness(10);

                Grid.SetColumn(b, i);
                Grid.SetRow(b, j);

                // Card layout: two 80-pixel side columns around a stretching middle, and a
                // 30-pixel header row above the text row.
                Grid g = new Grid();
                ColumnDefinition c1 = new ColumnDefinition();
                c1.Width = new GridLength(80);
                g.ColumnDefinitions.Add(c1);

                c1 = new ColumnDefinition();
                g.ColumnDefinitions.Add(c1);

                c1 = new ColumnDefinition();
                c1.Width = new GridLength(80);
                g.ColumnDefinitions.Add(c1);

                RowDefinition r1 = new RowDefinition();
                r1.Height = new GridLength(30);
                g.RowDefinitions.Add(r1);

                r1 = new RowDefinition();
                g.RowDefinitions.Add(r1);

                TextBlock tb = new TextBlock();
                tb.FontSize = 16;
                tb.FontWeight = FontWeights.Bold;
                tb.Text = journals[k].fldAnimalName;

                g.Children.Add(tb);

                tb = new TextBlock();
                tb.FontSize = 16;
                tb.FontWeight = FontWeights.Bold;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.Text = journals[k].fldOwnerName;
                // The owner's id goes into the element name, so the click handler can read it back
                // after the '_'.
                tb.Name = "tb_" + journals[k].tblCustomerfldId;
                tb.MouseLeftButtonUp += Tb_MouseLeftButtonUp;
                tb.MouseEnter += Tb_MouseEnter;
                tb.MouseLeave += Tb_MouseLeave;

                Grid.SetColumn(tb, 1);

                g.Children.Add(tb);

                tb = new TextBlock();
                tb.FontSize = 16;
                tb.FontWeight = FontWeights.Bold;
                tb.HorizontalAlignment = HorizontalAlignment.Right;
                // Date shown as day.month.two-digit-year.
                tb.Text = string.Format("{0:dd.MM.yy}", journals[k].fldDate);

                Grid.SetColumn(tb, 2);

                g.Children.Add(tb);

                tb = new TextBlock();
                Grid.SetColumn(tb, 0);
                Grid.SetColumnSpan(tb, 3);
                Grid.SetRow(tb, 1);

                tb.Text = journals[k].fldTekst;
                tb.Background = new SolidColorBrush(Colors.White);
                tb.Padding = new Thickness(5);
                tb.FontSize = 14;
                tb.FontWeight = FontWeights.Normal;

                g.Children.Add(tb);

                b.Child = g;
                searchGrid.Children.Add(b);
                i++;

                // `lp` is always a multiple of six, so each page starts on an even `k`. Odd `k`
                // therefore ends a row: cards land at (0,0), (1,0), (0,1), and so on.
                if (k % 2 > 0)
                {
                    j++;
                    i = 0;
                }
            }
        }

        private void Tb_MouseLeave(object sender, MouseEventArgs e)
        {
            ((TextBlock)sender).Foreground = new SolidColorBrush(Colors.Black);
            this.Cursor = cur;
        }

        private void Tb_MouseEnter(object sender, MouseEventArgs e)
        {
            ((TextBlock)sender).Foreground = new SolidColorBrush(Color.FromRgb(108, 178, 204));          
            // The current cursor is stored before the hand cursor replaces it.
            cur = this.Cursor;
            this.Cursor = Cursors.Hand;
        }

        private void Tb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A Name such as "tb_42" splits into "tb" and "42". The id 42 is stored in
            // staticData.Id before the view switches to CustomerInfo.
            staticData.Id = Convert.ToInt32(((TextBlock)sender).Name.Split('_')[1]);
            Switcher.Switch(new CustomerInfo());
        }

        private void btnNextPage_Click(object sender, RoutedEventArgs e)
        {
            // `page` is zero-based, so the last valid index is lastPage - 1.
            if (page < lastPage - 1)
            {
                page++;
                this.FillGrid();
            }
        }

        private void btnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (page > 0)
            {
                page--;
                this.FillGrid();
            }
        }

        private void SearchTxt_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the search box runs the same search as the button, then moves focus off the
            // box.
            if (e.Key == Key.Return)
            {
                btnSearchJournals_Click(this, new RoutedEventArgs());
                Wrapper.Focus();
            }
        }
    }
}
