using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace BraviLor
{
    /// <summary>
    /// Connection fields, options and company database queries behind DataExtrationView. Every
    /// query opens its own connection to CompanyDbName with the form's server, user and password.
    /// </summary>
    public class DataExtrationViewModel : INotifyPropertyChanged
    {

        string _ServerName;
        string _UserName;
        string _Password;
        List<DataItem> _DatabaseList;
        bool _IsWaitIndicatorVisible;
        string _WaitIndicatorText;

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = value; RaisePropertyChanged("ServerName"); }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; RaisePropertyChanged("UserName"); }
        }

        public string Password
        {
            get { return _Password; }
            set { _Password = value; RaisePropertyChanged("Password"); }
        }

        public List<DataItem> DatabaseList
        {
            get { return _DatabaseList; }
            set { _DatabaseList = value; RaisePropertyChanged("DatabaseList"); }
        }

        public bool IsWaitIndicatorVisible
        {
            get { return _IsWaitIndicatorVisible; }
            set { _IsWaitIndicatorVisible = value; RaisePropertyChanged("IsWaitIndicatorVisible"); }
        }

        public string WaitIndicatorText
        {
            get { return _WaitIndicatorText; }
            set { _WaitIndicatorText = value; RaisePropertyChanged("WaitIndicatorText"); }
        }

        public bool IncludeArchive { get; set; }

        public bool ExcludeDocument { get; set; }

        public string CompanyDbName { get; set; }

        /// <summary>
        /// Nothing sets it, so quick find matches names that contain the search text.
        /// </summary>
        public bool ExactMatch { get; set; }

        /// <summary>
        /// The database_id of the picked company database, or 0 before one is picked.
        /// </summary>
        public int CompanyId
        {
            get { return DatabaseList?.FirstOrDefault(p => p.DbName == CompanyDbName)?.database_id ?? 0; }
        }

        /// <summary>
        /// Folder and document lists keep the rows whose ObjectState is 1 (live) or this value: 1
        /// shows live rows only, 2 adds the archived ones when Include archived is ticked.
        /// </summary>
        public int ConsolidatedObjectState
        {
            get { return IncludeArchive ? 2 : 1; }
        }

        /// <summary>
        /// Runs the view's sys.databases query (database_id, name) and fills the Database picker.
        /// </summary>
        public void fillDatabseList(SqlCommand command)
        {
            var databases = new List<DataItem>();
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    databases.Add(new DataItem { database_id = Convert.ToInt32(reader["database_id"]), DbName = Convert.ToString(reader["name"]) });
                }
            }
            DatabaseList = databases;
        }

        /// <summary>
        /// Built as the view's GetDatabaseList builds its own: a blank server falls back to the
        /// builder's default data source.
        /// </summary>
        private string GetConnectionString(string databaseName)
        {
            SqlConnectionStringBuilder builder;
            if (string.IsNullOrEmpty(ServerName))
            {
                builder = new SqlConnectionStringBuilder { UserID = UserName.Trim(), Password = Password.Trim() };
            }
            else
            {
                builder = new SqlConnectionStringBuilder { DataSource = ServerName.Trim(), UserID = UserName.Trim(), Password = Password.Trim(), IntegratedSecurity = false };
            }
            builder.InitialCatalog = databaseName;
            return builder.ConnectionString;
        }

        private DataTable GetDataTable(string databaseName, string query, params SqlParameter[] parameters)
        {
            var table = new DataTable();
            using (var cnn = new SqlConnection(GetConnectionString(databaseName)))
            using (var commandSql = new SqlCommand(query, cnn))
            {
                commandSql.Parameters.AddRange(parameters);
                using (var adapter = new SqlDataAdapter(commandSql))
                {
                    adapter.Fill(table);
                }
            }
            return table;
        }

        private DataTable GetDataTable(string query, params SqlParameter[] parameters)
        {
            return GetDataTable(CompanyDbName, query, parameters);
        }

        /// <summary>
        /// The view calls Rows.Find on these tables, so their Id column is the primary key.
        /// </summary>
        private static DataTable WithIdKey(DataTable table)
        {
            table.PrimaryKey = new[] { table.Columns["Id"] };
            return table;
        }

        public DataTable bindTreelist(long id)
        {
            return GetDataTable("SELECT Id, ISNULL(ParentFolderId, 0) AS ParentFolderId, Name, FolderKind, ComIconId, ObjectState FROM ComFolder WHERE Id = @Id AND ObjectState IN (1, @ObjectState)",
                new SqlParameter("@Id", id), new SqlParameter("@ObjectState", ConsolidatedObjectState));
        }

        public DataTable getFolderIcon(long iconId)
        {
            return GetDataTable("SELECT ImageSource, IsDualState FROM ComIcon WHERE Id = @Id", new SqlParameter("@Id", iconId));
        }

        /// <summary>
        /// The view reads these columns by position, so their order stays fixed: 0 Id,
        /// 1 ParentFolderId, 2 Name, 4 FolderKind, 5 ComIconId, 8 ObjectState, 9 icon file,
        /// 10 IsDualState, 11 number of the folder's own child folders.
        /// </summary>
        public DataTable GetDirectories(long id)
        {
            return GetDataTable(@"SELECT f.Id, ISNULL(f.ParentFolderId, 0) AS ParentFolderId, f.Name, f.ComFolderCategoryId, f.FolderKind, f.ComIconId,
                    f.ComExternalApplicationCd, f.ComTemplateFolderId, f.ObjectState, i.ImageSource, i.IsDualState,
                    (SELECT COUNT(*) FROM ComFolder c WHERE c.ParentFolderId = f.Id AND c.ObjectState IN (1, @ObjectState)) AS ChildFolderCount
                FROM ComFolder f LEFT JOIN ComIcon i ON i.Id = f.ComIconId
                WHERE f.ParentFolderId = @Id AND f.ObjectState IN (1, @ObjectState)
                ORDER BY f.Name",
                new SqlParameter("@Id", id), new SqlParameter("@ObjectState", ConsolidatedObjectState));
        }

        public DataTable GetChildDirectories(long id)
        {
            return GetDirectories(id);
        }

        /// <summary>
        /// The two strings are passed empty by the view and not used.
        /// </summary>
        public DataTable GetFolder(long id, string unused1, string unused2)
        {
            return GetDataTable(@"SELECT f.Id, ISNULL(f.ParentFolderId, 0) AS ParentFolderId, f.Name, f.FolderKind, f.ComIconId, f.ObjectState, i.IsDualState, i.ImageSource AS ComIconName
                FROM ComFolder f LEFT JOIN ComIcon i ON i.Id = f.ComIconId
                WHERE f.Id = @Id AND f.ObjectState IN (1, @ObjectState)",
                new SqlParameter("@Id", id), new SqlParameter("@ObjectState", ConsolidatedObjectState));
        }

        /// <summary>
        /// The folders after folder rootId in the tree's order (NamePath after its NamePath) whose
        /// name contains text, or equals it when exactMatch, ordered by NamePath; null when none
        /// matches. Searches the database whose database_id is companyId. The two strings are
        /// passed empty by the view and not used.
        /// </summary>
        public DataTable QuickFindComFolder(int companyId, long rootId, string text, int objectState, bool exactMatch, string unused1, string unused2)
        {
            string databaseName = DatabaseList.First(p => p.database_id == companyId).DbName;
            DataTable comFolders = GetDataTable(databaseName, @"SELECT f.IdPath, f.NamePath FROM ComFolder f
                WHERE f.NamePath > (SELECT r.NamePath FROM ComFolder r WHERE r.Id = @RootId)
                AND " + (exactMatch ? "f.Name = @Text" : "CHARINDEX(@Text, f.Name) > 0") + @"
                AND f.ObjectState IN (1, @ObjectState)
                ORDER BY f.NamePath",
                new SqlParameter("@RootId", rootId), new SqlParameter("@Text", text), new SqlParameter("@ObjectState", objectState));
            return comFolders.Rows.Count == 0 ? null : comFolders;
        }

        /// <summary>
        /// Read by position: 0 Id, 2 file name, 3 version number, 4 document class id, 5 id of the
        /// task document that it is attached to (null otherwise).
        /// </summary>
        public DataTable GetComDocumentsByFolderId(long id)
        {
            return WithIdKey(GetDataTable(@"SELECT Id, ComFolderId, Name, VersionNumber, ComDocumentClassId, TaskDocumentId FROM ComDocument
                WHERE ComFolderId = @Id AND ObjectState IN (1, @ObjectState) ORDER BY Name",
                new SqlParameter("@Id", id), new SqlParameter("@ObjectState", ConsolidatedObjectState)));
        }

        /// <summary>
        /// ActionOnModification 3 marks a task, which is written as an HTML page.
        /// </summary>
        public DataTable GetComDocumentClasses()
        {
            return WithIdKey(GetDataTable("SELECT Id, ActionOnModification FROM ComDocumentClass"));
        }

        public DataTable GetComdocumentVersion(long id, int version)
        {
            return GetDataTable("SELECT Content FROM ComDocumentVersion WHERE ComDocumentId = @Id AND VersionNumber = @Version",
                new SqlParameter("@Id", id), new SqlParameter("@Version", version));
        }

        /// <summary>
        /// Row 0 holds the creation date and row 1 the last modification date, each in column 1.
        /// </summary>
        public DataTable GetDocumentCreationAndModificationDate(long id)
        {
            return GetDataTable(@"SELECT 0 AS Seq, CreatedDateTime AS DateTimeValue FROM ComDocument WHERE Id = @Id
                UNION ALL SELECT 1, ModifiedDateTime FROM ComDocument WHERE Id = @Id
                ORDER BY Seq",
                new SqlParameter("@Id", id));
        }

        public DataTable getDocumentInformation(long id)
        {
            return GetDataTable("SELECT Id, ObjectState FROM ComDocument WHERE Id = @Id", new SqlParameter("@Id", id));
        }

        /// <summary>
        /// One row for each attribute that the task page shows, empty where the document has none.
        /// </summary>
        public DataTable getDocumentAttributeInformation(long id)
        {
            return GetDataTable(@"SELECT n.Name, a.StringValue, a.DateTimeValue
                FROM (VALUES ('DOCUMENT DESCRIPTION'), ('DOCUMENT NAME'), ('DOCUMENT CLASS'), ('TASK KIND'), ('TASK PRIORITY'),
                    ('TASK START DATE'), ('TASK DUE DATE'), ('TASK STATUS'), ('TASK COMPLETION DATE'), ('TASK OWNER')) n(Name)
                LEFT JOIN ComDocumentAttribute a ON a.Name = n.Name AND a.ComDocumentId = @Id",
                new SqlParameter("@Id", id));
        }

        /// <summary>
        /// Status is an int, which the view unboxes straight to TaskStatusEnum.
        /// </summary>
        public DataTable getTaskparticipants(long id)
        {
            return GetDataTable(@"SELECT u.UserName AS userName, CAST(p.Status AS int) AS Status, p.IsOwner, p.IsSupervisor
                FROM ComTaskParticipant p JOIN ComUser u ON u.Id = p.ComUserId
                WHERE p.ComDocumentId = @Id ORDER BY u.UserName",
                new SqlParameter("@Id", id));
        }

        public DataTable getTaskNotes(long id)
        {
            return GetDataTable("SELECT Id FROM ComTaskNote WHERE ComDocumentId = @Id ORDER BY Id", new SqlParameter("@Id", id));
        }

        public DataTable getTaskNotesDocument(long taskId, long noteId)
        {
            return GetDataTable(@"SELECT nd.ComDocumentId, d.Name
                FROM ComTaskNoteDocument nd JOIN ComTaskNote n ON n.Id = nd.ComTaskNoteId JOIN ComDocument d ON d.Id = nd.ComDocumentId
                WHERE n.ComDocumentId = @TaskId AND n.Id = @NoteId ORDER BY d.Name",
                new SqlParameter("@TaskId", taskId), new SqlParameter("@NoteId", noteId));
        }

        public DataTable getTaskNotesMemos(long taskId, long noteId)
        {
            return GetDataTable(@"SELECT m.MemoText, u.UserName, m.CreatedDateTime
                FROM ComTaskNoteMemo m JOIN ComTaskNote n ON n.Id = m.ComTaskNoteId JOIN ComUser u ON u.Id = m.ComUserId
                WHERE n.ComDocumentId = @TaskId AND n.Id = @NoteId ORDER BY m.CreatedDateTime",
                new SqlParameter("@TaskId", taskId), new SqlParameter("@NoteId", noteId));
        }

        /// <summary>
        /// The task page; prepareHTMl replaces each @Tag-…@ marker. It is written as UTF-8.
        /// </summary>
        public string getTaskHTML()
        {
            return @"<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8' />
<title>Task</title>
</head>
<body style='font-family:Segoe UI,Arial,sans-serif'>
<div style='background-color:#2b579a;color:white;padding:5px'>
<span style='font-size:21px'>@Tag-TaskName@</span>@Tag-TaskDocumentStatus@@Tag-TaskEdit@@Tag-TaskHistory@
</div>
<table>
<tr><th align='left'>Description</th><td>@Tag-TaskDescription@</td></tr>
<tr><th align='left'>Document class</th><td>@Tag-TaskDocumentClass@</td></tr>
<tr><th align='left'>Kind</th><td>@Tag-TaskKind@</td></tr>
<tr><th align='left'>Priority</th><td style='@TAG-TaskColor@'>@Tag-TaskPriority@</td></tr>
<tr><th align='left'>Start date</th><td>@Tag-TaskStartDate@</td></tr>
<tr><th align='left'>Due date</th><td>@Tag-TaskDueDate@</td></tr>
<tr><th align='left'>Status</th><td>@Tag-TaskStatus@@Tag-TaskStatusLink@</td></tr>
<tr><th align='left'>Completion date</th><td>@Tag-TaskCompletionDate@</td></tr>
<tr><th align='left'>Owner</th><td>@Tag-TaskOwner@</td></tr>
<tr><th align='left'>Supervisor</th><td>@Tag-TaskSupervisor@@Tag-RevokeSelfSuperivision@</td></tr>
</table>
<h3>Participants</h3>@Tag-AddMeParticipant@
<table>
<tr><th align='left'>Name</th><th align='left'>Status</th><th></th></tr>
@Tag-TaskParticipants@
</table>
<h3>Notes</h3>@Tag-AddNote@
@Tag-TaskNotes@
</body>
</html>";
        }

        public string taskParticipantHtml()
        {
            return "<tr><td>@Tag-TaskParticipantName@</td><td>@Tag-TaskParticipandStatus@</td><td>@Tag-TaskParticipandCloseTask@</td></tr>";
        }

        public string taskNoteHtml()
        {
            return "<div>@Tag-TaskNoteMemos@@Tag-AddMoreMemo@<div>@Tag-TaskNoteFiles@</div></div>";
        }

        /// <summary>
        /// prepareHTMl fills the link with #DocumentId-&lt;id&gt;.
        /// </summary>
        public string taskNoteFileHtml()
        {
            return "<a href='@Tag-DocumentId@'>@Tag-TaskNoteFileName@</a><br />";
        }

        public string taskNoteMemoHtml()
        {
            return "<p>@Tag-TaskNoteMemo@</p>";
        }
    }
}
