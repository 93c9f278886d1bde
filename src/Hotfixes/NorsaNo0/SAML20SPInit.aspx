<%@ Page Language="C#" %><%-- Placeholder for the hotfix file given to realm NorsaNo0 alone. --%>
