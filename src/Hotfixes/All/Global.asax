<%@ Application Language="C#" %><%-- Placeholder for the hotfix file given to every realm. --%>
