<%@ WebService Language="C#" Class="beltelio.distributor.DistributorService" %>
