/// <summary>
/// Static read-only addresses of a shared and a project-specific published spreadsheet.
/// </summary>
public static class doc_links
{
    public static readonly string lang_link_shared = "https://docs.google.com/spreadsheets/d/e/SHARED_SHEET_ID/pubhtml?gid=0&single=true";
    public static readonly string lang_link_project = "https://docs.google.com/spreadsheets/d/e/PROJECT_SHEET_ID/pubhtml?gid=0&single=true";

}
