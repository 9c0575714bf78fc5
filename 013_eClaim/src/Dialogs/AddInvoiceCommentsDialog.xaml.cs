/*
 * Lets the user pick one stored comment text for an invoice. Opening the dialog loads the comments
 * whose Status is 1 on a background task and places them in an observable collection on the UI
 * thread. The list's selection is kept in SelectedComment. Save copies that comment's Comments
 * text into Result and closes, while Discard closes with Result left null. Load errors are caught
 * and returned to the base dialog instead of propagating.
 */
using Client.Base.Dialogs.AbstractLayer;
using Client.Base.Models;
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Veldenia.Models;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for AddInvoiceCommentsDialog.xaml
    /// </summary>
    public partial class AddInvoiceCommentsDialog : AbstractDialog
    {
        public string Result { get; private set; } = null;

        public AddInvoiceCommentsDialog()
        {
            InitializeComponent();
            // Called after InitializeComponent so the bound list exists when the loaded comments
            // are assigned.
            base.Refresh(null);
        }


        protected override async Task<Exception> OnRefresh(object search)
        {
            Exception exception = null;

            var task = new Task(() =>
            {
                try
                {
                    // The Status filter is part of the database query, and ToList materializes the
                    // matching rows on the background thread before they are passed across.
                    var comments = DbContext.Comments.Where(item => item.Status == 1).ToList();

                    this.Dispatcher.BeginInvoke((Action<IEnumerable<Comment>>)((commentsArg) =>
                    {
                        // Runs on the UI thread because Comments is a dependency property. Each
                        // refresh replaces the whole collection rather than refilling the old one.
                        Comments = new System.Collections.ObjectModel.ObservableCollection<Comment>(commentsArg);
                    }), comments);
                }
                catch (Exception ex)
                {
                    // Returned to the caller after the await; null means the comments loaded
                    // without error.
                    exception = ex;
                }
            });
            task.Start();
            await task;
            return exception;
        }

        protected override void OnSave(object commandParameter, DialogState currentState)
        {
            // Expects a comment to be selected when Save runs, since the selection is dereferenced
            // directly to read its text.
            Result = SelectedComment.Comments;
            Close();
        }

        protected override void OnDiscard(object commandParameter)
        {
            // any data retrive operation is fruitless, so this operation can be immidiately performed
            Close();
        }


        /// <summary>
        /// Comments
        /// </summary
        public System.Collections.ObjectModel.ObservableCollection<Comment> Comments
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<Comment>)GetValue(CommentsProperty); }
            set { SetValue(CommentsProperty, value); }
        }

        public static readonly DependencyProperty CommentsProperty =
            DependencyProperty.Register("Comments", typeof(System.Collections.ObjectModel.ObservableCollection<Comment>), typeof(AddInvoiceCommentsDialog));


        /// <summary>
        /// SelectedComment
        /// </summary
        public Comment SelectedComment
        {
            get { return (Comment)GetValue(SelectedCommentProperty); }
            set { SetValue(SelectedCommentProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so SelectedComment starts as null until the view sets it.
        /// </summary>
        public static readonly DependencyProperty SelectedCommentProperty =
            DependencyProperty.Register("SelectedComment", typeof(Comment), typeof(AddInvoiceCommentsDialog));
    }
}
