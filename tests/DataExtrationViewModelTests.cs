/*
 * Unit tests of DataExtrationViewModel that need no database: the task HTML templates must hold
 * every replacement marker, and ConsolidatedObjectState must follow IncludeArchive.
 */
using Xunit;

namespace BraviLor.Tests
{
    public class DataExtrationViewModelTests
    {
        /// <summary>
        /// prepareHTMl fills each task page from these templates; a marker left out drops that
        /// field from every exported task page.
        /// </summary>
        [Fact]
        public void TaskTemplatesHoldEveryMarkerThatPrepareHTMlReplaces()
        {
            var vm = new DataExtrationViewModel();
            // Each pair is a template and the markers it must contain; the main page's colour
            // marker is spelled @TAG-TaskColor@ in capitals, and the substring check is
            // case-sensitive, so that spelling must match exactly.
            var templates = new[]
            {
                (vm.getTaskHTML(), new[] { "@Tag-TaskDocumentStatus@", "@Tag-TaskEdit@", "@Tag-TaskHistory@", "@Tag-TaskDescription@",
                    "@Tag-TaskName@", "@Tag-TaskDocumentClass@", "@Tag-TaskKind@", "@TAG-TaskColor@", "@Tag-TaskPriority@",
                    "@Tag-TaskStartDate@", "@Tag-TaskDueDate@", "@Tag-TaskStatus@", "@Tag-TaskCompletionDate@", "@Tag-TaskOwner@",
                    "@Tag-TaskSupervisor@", "@Tag-RevokeSelfSuperivision@", "@Tag-AddMeParticipant@", "@Tag-AddNote@",
                    "@Tag-TaskStatusLink@", "@Tag-TaskParticipants@", "@Tag-TaskNotes@" }),
                (vm.taskParticipantHtml(), new[] { "@Tag-TaskParticipantName@", "@Tag-TaskParticipandStatus@", "@Tag-TaskParticipandCloseTask@" }),
                (vm.taskNoteHtml(), new[] { "@Tag-TaskNoteFiles@", "@Tag-TaskNoteMemos@" }),
                (vm.taskNoteFileHtml(), new[] { "@Tag-DocumentId@", "@Tag-TaskNoteFileName@" }),
                (vm.taskNoteMemoHtml(), new[] { "@Tag-TaskNoteMemo@" }),
            };
            foreach (var (template, markers) in templates)
            {
                foreach (var marker in markers)
                {
                    // Each marker is asserted on its own, so a failure names the one that is
                    // missing.
                    Assert.Contains(marker, template);
                }
            }
            // The page is written as UTF-8, so the template must say so for accented names to show.
            Assert.Contains("<meta charset='utf-8' />", vm.getTaskHTML());
        }

        [Fact]
        public void ConsolidatedObjectStateFollowsIncludeArchive()
        {
            // Both values are checked on one instance, because the property is computed from
            // IncludeArchive on every read rather than stored.
            var vm = new DataExtrationViewModel { IncludeArchive = false };
            Assert.Equal(1, vm.ConsolidatedObjectState);
            vm.IncludeArchive = true;
            Assert.Equal(2, vm.ConsolidatedObjectState);
        }
    }
}
