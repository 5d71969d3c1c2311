/*
 * A row of the story table (MailMode names it as StoryEntity).
 */
namespace GCGame.TableData
{
    public class TableData_StoryTable
    {
    }
}
