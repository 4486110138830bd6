<%@ WebService Language="C#" Class="beltelio.DistributionManagement" %>
