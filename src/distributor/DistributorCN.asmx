<%@ WebService Language="C#" Class="beltelio.distributor.DistributorCN" %>
