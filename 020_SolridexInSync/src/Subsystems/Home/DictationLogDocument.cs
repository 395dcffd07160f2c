/*
 * Builds a printable WPF FlowDocument that lists dictation records in a table under a centred
 * title. GetReport first checks whether all columns fit the page width. If they do not, the six
 * client, dictator, type, location and date columns go in one table. The receipt, status,
 * transcription and patient detail columns then go in a second table, which starts on a new page.
 * Each dictation adds one row to the first table and, when the columns are split, a matching row
 * at the same position in the second. Header labels for the dictator and patient fields come from
 * the session's client label overrides when those are set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.Home
{
    /// <summary>
    /// Holds the inputs for one report and builds nothing until GetReport is called, so the
    /// dictation sequence is enumerated at that point, not at construction.
    /// </summary>
    class DictationLogDocument
    {
        /// <summary>
        /// Column widths in WPF device-independent units (1/96 inch), used as absolute GridLength
        /// values. The two page-width thresholds below are the sums of these widths plus margins,
        /// so changing a width means changing the matching threshold as well.
        /// </summary>
        const int clientColumnWidth = 100;
        const int dictatorColumnWidth = 110;
        const int documentTypeColumnWidth = 100;
        const int locationColumnWidth = 90;
        const int dateDictatedColumnWidth = 80;
        const int dateSentColumnWidth = 80;
        const int receiptCodeColumnWidth = 60;
        const int dictationStatusColumnWidth = 60;
        const int transcriptionIdColumnWidth = 70;
        const int patientIDColumnWidth = 60;
        const int patientNameColumnWidth = 100;
        const int accountNumberColumnWidth = 100;
        const int orderNumberColumnWidth = 100;

        /// <summary>
        /// Padding applied to every side of each page, so it counts twice in the usable page width.
        /// </summary>
        const int marginWidth = 48;
        /// <summary>
        /// Narrowest page that holds the report without detail in one table: the first nine column
        /// widths sum to 560 + 190 = 750, and adding 2 × 48 of margin gives 846. The table's cell
        /// spacing is not counted.
        /// </summary>
        const int onePageReportWidth = 846;
        /// <summary>
        /// Same rule with the four patient and order columns added: 750 + 60 + 100 + 100 + 100 =
        /// 1110, and adding 96 of margin gives 1206.
        /// </summary>
        const int onePageReportWidthDetailed = 1206;

        IEnumerable<DictationLogItemViewModel> dictations;
        UserSessionViewModel userSession;
        bool displayDetail;
        string title;

        /// <summary>
        /// Only stores references. dictations must not be null by the time GetReport runs, because
        /// the record loop enumerates it directly. userSession may be null, in which case the
        /// default header labels are used.
        /// </summary>
        public DictationLogDocument(IEnumerable<DictationLogItemViewModel> dictations, UserSessionViewModel userSession, string title, bool displayDetail)
        {
            this.dictations = dictations;
            this.userSession = userSession;
            this.displayDetail = displayDetail;
            this.title = title;
        }

        /// <summary>
        /// Returns a new document on each call, sized to pageSize. It contains the title paragraph,
        /// then either one table, or two tables separated by a page-break section.
        /// </summary>
        public FlowDocument GetReport(Size pageSize)
        {
            // 'second' means the columns do not fit the page width and are split over two tables.
            // Example: a width of 816 (8.5 inches) is below 846, so even the report without detail
            // splits. A width of 1056 fits that report but is below 1206, so the detailed report
            // still splits.
            var second = false;
            if (displayDetail == true) {
                second = pageSize.Width < onePageReportWidthDetailed ? true : false;
            } else {
                second = pageSize.Width < onePageReportWidth ? true : false;
            }
            
            var document = new FlowDocument();
            document.PagePadding = new Thickness(marginWidth);
            // Setting the column width to the full page width and making it inflexible keeps the
            // FlowDocument from flowing the content into several side-by-side columns.
            document.ColumnWidth = pageSize.Width;
            document.PageWidth = pageSize.Width; 
            document.PageHeight = pageSize.Height;
            document.IsColumnWidthFlexible = false;

            // Add header title
            var title = new Paragraph(new Run(this.title));
            // The local 'title' hides the field of the same name; its text comes from this.title,
            // the value given to the constructor.
            title.TextAlignment = TextAlignment.Center;
            title.FontSize = 14;
            title.FontWeight = FontWeights.Bold;
            document.Blocks.Add(title);

            // Add table to document
            Table firstTable = new Table();
            Table secondTable = new Table();
            // Both tables are always created, but secondTable is added to the document only in the
            // split case.
            firstTable.CellSpacing = 2;
            secondTable.CellSpacing = 2;
            
            //add columns
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(clientColumnWidth) });
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(dictatorColumnWidth) });
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(documentTypeColumnWidth) });
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(locationColumnWidth) });
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(dateDictatedColumnWidth) });
            firstTable.Columns.Add(new TableColumn() { Width = new GridLength(dateSentColumnWidth) });

            // In the split case the second table always gets all seven columns, including the four
            // detail columns, whether or not detail is shown.
            if (second) {
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(receiptCodeColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(dictationStatusColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(transcriptionIdColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(patientIDColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(patientNameColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(accountNumberColumnWidth) });
                secondTable.Columns.Add(new TableColumn() { Width = new GridLength(orderNumberColumnWidth) });
                document.Blocks.Add(firstTable);

                // An empty section with BreakPageBefore starts the second table on a new page, so
                // all pages of the first table print before any page of the second.
                document.Blocks.Add(new Section { BreakPageBefore = true });

                document.Blocks.Add(secondTable);
            } else {
                firstTable.Columns.Add(new TableColumn() { Width = new GridLength(receiptCodeColumnWidth) });
                firstTable.Columns.Add(new TableColumn() { Width = new GridLength(dictationStatusColumnWidth) });
                firstTable.Columns.Add(new TableColumn() { Width = new GridLength(transcriptionIdColumnWidth) });
                // The four detail columns are appended after Transcription ID, in the same order
                // that the header and data cells use below.
                if (displayDetail == true) {
                    firstTable.Columns.Add(new TableColumn() { Width = new GridLength(patientIDColumnWidth) });
                    firstTable.Columns.Add(new TableColumn() { Width = new GridLength(patientNameColumnWidth) });
                    firstTable.Columns.Add(new TableColumn() { Width = new GridLength(accountNumberColumnWidth) });
                    firstTable.Columns.Add(new TableColumn() { Width = new GridLength(orderNumberColumnWidth) });
                }
                document.Blocks.Add(firstTable);
            }
            

            // Add header row
            TableRowGroup headerTableGroup = new TableRowGroup();
            TableRow headerTableRow = new TableRow();
            // Header and data rows share the 8-point size; only weight distinguishes the header.
            headerTableRow.FontSize = 8;
            headerTableRow.FontWeight = FontWeights.Bold;

            //secondTable
            TableRowGroup headerTableGroup2 = new TableRowGroup();
            TableRow headerTableRow2 = new TableRow();
            headerTableRow2.FontSize = 8;
            headerTableRow2.FontWeight = FontWeights.Bold;


            //get label names
            string dictator = "Dictator";
            string patientID = "Patient ID";
            string patientName = "Patient Name";
            string accountNumber = "Account Number";
            string orderNumber = "Order Number";

            //Label overrides
            var user = userSession?.User;
            // A null anywhere in the session, user, client or label chain keeps all five defaults.
            // Each override replaces its default only when it is non-blank, so null, empty or
            // whitespace-only labels fall back to the default text.
            if (user != null && user.Client != null && user.Client.ClientLabels != null)
            {
                var labelOverride = user.Client.ClientLabels;
                if (!String.IsNullOrWhiteSpace(labelOverride.Dictator)) dictator = labelOverride.Dictator;
                if (!String.IsNullOrWhiteSpace(labelOverride.PatientId)) patientID = labelOverride.PatientId;
                if (!String.IsNullOrWhiteSpace(labelOverride.PatientName)) patientName = labelOverride.PatientName;
                if (!String.IsNullOrWhiteSpace(labelOverride.AccountNumber)) accountNumber = labelOverride.AccountNumber;
                if (!String.IsNullOrWhiteSpace(labelOverride.OrderNumber)) orderNumber = labelOverride.OrderNumber;
            }

            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Client"))));
            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run(dictator))));
            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Document Type"))));
            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Location"))));
            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Date Dictated"))));
            headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Date Sent"))));
            
            // Header cells must follow the column order and the data cells added below, because a
            // table places cells by position, not by name.
            if (second) {
                headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run("Receipt Code"))));
                headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run("Status"))));
                headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run("Transcription ID"))));
                if (displayDetail == true) {
                    headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run(patientID))));
                    headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run(patientName))));
                    headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run(accountNumber))));
                    headerTableRow2.Cells.Add(new TableCell(new Paragraph(new Run(orderNumber))));
                }

                // Data rows are later appended to these same row groups, so the header is simply
                // the first row of each group.
                headerTableGroup.Rows.Add(headerTableRow);
                firstTable.RowGroups.Add(headerTableGroup);
                headerTableGroup2.Rows.Add(headerTableRow2);
                secondTable.RowGroups.Add(headerTableGroup2);
             } else {
                headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Receipt Code"))));
                headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Status"))));
                headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run("Transcription Id"))));
                if (displayDetail == true) {
                    headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run(patientID))));
                    headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run(patientName))));
                    headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run(accountNumber))));
                    headerTableRow.Cells.Add(new TableCell(new Paragraph(new Run(orderNumber))));
                }

                headerTableGroup.Rows.Add(headerTableRow);
                firstTable.RowGroups.Add(headerTableGroup);
            }

            // Add records to table
            foreach (var dictation in dictations)
            {
                // Each dictation produces r for the first table and r2 for the second; r2 is
                // discarded unless the report is split. With an empty sequence the tables hold
                // only their header rows.
                var r = new TableRow();
                var r2 = new TableRow();
                r.FontSize = 8;
                r.FontWeight = FontWeights.Normal;

                r2.FontSize = 8;
                r2.FontWeight = FontWeights.Normal;

                // Client
                if (dictation.Client != null && dictation.Client.Name != null)
                {
                    var p = new Paragraph(new Run(dictation.Client.Name));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                } else
                {
                    // An empty cell is still added when a value is missing, so that each later
                    // value stays under its own column.
                    r.Cells.Add(new TableCell());
                }
                // User name
                if (dictation.User != null && dictation.User.Name.DisplayName != null)
                {
                    var p = new Paragraph(new Run(dictation.User.Name.DisplayName));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                }
                else
                {
                    r.Cells.Add(new TableCell());
                }
                // Document type
                if (dictation.DocumentType != null && dictation.DocumentType.Name != null)
                {
                    var p = new Paragraph(new Run(dictation.DocumentType.Name));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                }
                else
                {
                    r.Cells.Add(new TableCell());
                }
                // Location
                if (dictation.Location != null && dictation.Location.Name != null)
                {
                    var p = new Paragraph(new Run(dictation.Location.Name));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                }
                else
                {
                    r.Cells.Add(new TableCell());
                }
                // Date Dictated
                if(dictation.DateDictated != null && dictation.DateDictated.HasValue == true)
                {
                    // "g" is the general pattern of the current culture: short date followed by
                    // short time.
                    var p = new Paragraph(new Run(dictation.DateDictated.Value.ToString("g")));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                }
                else
                {
                    r.Cells.Add(new TableCell());
                }
                // Date Sent
                if (dictation.DateSent != null && dictation.DateSent.HasValue == true)
                {
                    var p = new Paragraph(new Run(dictation.DateSent.Value.ToString("g")));
                    p.TextAlignment = TextAlignment.Left;
                    r.Cells.Add(new TableCell(p));
                }
                else
                {
                    r.Cells.Add(new TableCell());
                }
                // Receipt Code
                if (dictation.ReceiptCode != null)
                {
                    var p = new Paragraph(new Run(dictation.ReceiptCode));
                    p.TextAlignment = TextAlignment.Left;
                    // From Receipt Code onward, each value goes into r2 when the report is split;
                    // otherwise it continues in r after the six fixed cells.
                    if (second) {
                        r2.Cells.Add(new TableCell(p));
                    } else {
                        r.Cells.Add(new TableCell(p));
                    }
                }
                else 
                {
                    if (second) {
                        r2.Cells.Add(new TableCell());
                    } else {
                        r.Cells.Add(new TableCell());
                    }
                }
                // DictationStatus
                if (dictation.DictationStatus != null)
                {
                    var p = new Paragraph(new Run(dictation.DictationStatus));
                    p.TextAlignment = TextAlignment.Left;
                    if (second) {
                        r2.Cells.Add(new TableCell(p));
                    } else {
                        r.Cells.Add(new TableCell(p));
                    }
                }
                else
                {
                    if (second) {
                        r2.Cells.Add(new TableCell());
                    } else {
                        r.Cells.Add(new TableCell());
                    }
                }
                // Transcription ID
                if (dictation.TranscriptionID.HasValue == true )
                {
                    // TranscriptionID is a nullable number, printed with the default ToString;
                    // without a value the cell is left empty.
                    var p = new Paragraph(new Run(dictation.TranscriptionID.Value.ToString()));
                    p.TextAlignment = TextAlignment.Left;
                    if (second) {
                        r2.Cells.Add(new TableCell(p));
                    } else {
                        r.Cells.Add(new TableCell(p));
                    }
                }
                else
                {
                    if (second) {
                        r2.Cells.Add(new TableCell());
                    } else {
                        r.Cells.Add(new TableCell());
                    }
                }

                // Detail cells follow the header order: patient code, patient full name, account
                // number, order number.
                if (displayDetail == true) {
                    // Patient Id
                    if (dictation.PatientCode != null)
                    {
                        var p = new Paragraph(new Run(dictation.PatientCode));
                        p.TextAlignment = TextAlignment.Left;
                        if (second) {
                            r2.Cells.Add(new TableCell(p));
                        } else {
                            r.Cells.Add(new TableCell(p));
                        }
                    }
                    else
                    {
                        if (second) {
                            r2.Cells.Add(new TableCell());
                        } else {
                            r.Cells.Add(new TableCell());
                        }
                    }

                    // Patient Full Name
                    if (dictation.PatientFullName != null)
                    {
                        var p = new Paragraph(new Run(dictation.PatientFullName));
                        p.TextAlignment = TextAlignment.Left;
                        if (second) {
                            r2.Cells.Add(new TableCell(p));
                        } else {
                            r.Cells.Add(new TableCell(p));
                        }
                    }
                    else
                    {
                        if (second) {
                            r2.Cells.Add(new TableCell());
                        } else {
                            r.Cells.Add(new TableCell());
                        }
                    }

                    // Account number
                    if (dictation.AccountNumber != null)
                    {
                        var p = new Paragraph(new Run(dictation.AccountNumber));
                        p.TextAlignment = TextAlignment.Left;
                        if (second) {
                            r2.Cells.Add(new TableCell(p));
                        } else {
                            r.Cells.Add(new TableCell(p));
                        }
                    }
                    else
                    {
                        if (second) {
                            r2.Cells.Add(new TableCell());
                        } else {
                            r.Cells.Add(new TableCell());
                        }
                    }

                    // Order number
                    if (dictation.OrderNumber != null)
                    {
                        var p = new Paragraph(new Run(dictation.OrderNumber));
                        p.TextAlignment = TextAlignment.Left;
                        if (second) {
                            r2.Cells.Add(new TableCell(p));
                        } else {
                            r.Cells.Add(new TableCell(p));
                        }
                    }
                    else
                    {
                        if (second) {
                            r2.Cells.Add(new TableCell());
                        } else {
                            r.Cells.Add(new TableCell());
                        }
                    }
                } else {
                    // Without detail, two empty cells are appended after the transcription cell in
                    // place of the four detail values.
                    if (second) {
                            r2.Cells.Add(new TableCell());
                            r2.Cells.Add(new TableCell());
                        } else {
                            r.Cells.Add(new TableCell());
                            r.Cells.Add(new TableCell());
                        }
                }
                // r2 is added only in the split case, which keeps row i of the second table paired
                // with the same dictation as row i of the first.
                if (second) {
                    headerTableGroup.Rows.Add(r);
                    headerTableGroup2.Rows.Add(r2);
                } else {
                    headerTableGroup.Rows.Add(r);
                }
            }

            return document;
        }
    }
}
