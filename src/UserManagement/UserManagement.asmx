<%@ WebService Language="C#" Class="beltelio.UserManagement.UserManagement" %>
