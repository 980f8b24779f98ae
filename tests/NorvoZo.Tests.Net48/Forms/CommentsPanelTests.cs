using System;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo;
using NorvoZo.Windows.Forms;
using Xunit;

namespace NorvoZo.Tests.Forms
{
    [Collection("LicenseManager")]
    public class CommentsPanelTests
    {
        /// <summary>
        /// The panel's viewer is an ObteZo; made with the panel it would be refused its licence, so
        /// the panel is made in design mode and its binder gets a viewer made behind the check.
        /// </summary>
        [Fact]
        public void PanelShowsTheBoundControlsCommentsAndFollowsThem()
        {
            ObteZo bound = new ObteZo(new ObteZoCore());
            ObteZo viewer = new ObteZo(new ObteZoCore());
            bound.Text = "First words and second words.";
            bound.Selection = new Selection(0, 5);
            CommentedText first = new CommentedText("first comment");
            Assert.Equal(CommentCollection.AddResult.Success, bound.Comments.Add(first));

            using (Form form = new Form())
            {
                CommentsContentPanel panel = new CommentsContentPanel(PanelAlignment.Dialog, bound, true,
                    Sidebar.SidebarContentLayout.Comments, new PointF(96, 96), null);
                form.Controls.Add(panel);
                form.Controls.Add(bound);
                form.Controls.Add(viewer);
                form.Show();
                Label count = (Label)panel.Controls.Find(Sidebar.CommentsItem.TXITEM_CommentsCount.ToString(), true)[0];

                CommentsContentPanel.CommentsBinder binder = new CommentsContentPanel.CommentsBinder(viewer, panel);
                binder.BoundObteZo = bound;
                Assert.Contains("first comment", viewer.Text);
                Assert.Equal("Comments: 1", count.Text);

                bound.Selection = new Selection(16, 6);
                Assert.Equal(CommentCollection.AddResult.Success, bound.Comments.Add(new CommentedText("second comment")));
                Application.DoEvents();
                Assert.True(viewer.Text.IndexOf("first comment") < viewer.Text.IndexOf("second comment"));
                Assert.Equal("Comments: 2", count.Text);

                Assert.True(bound.Comments.Remove(first));
                Application.DoEvents();
                Assert.DoesNotContain("first comment", viewer.Text);
                Assert.Contains("second comment", viewer.Text);
                Assert.Equal("Comments: 1", count.Text);
            }
        }
    }
}
