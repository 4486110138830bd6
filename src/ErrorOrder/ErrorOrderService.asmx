<%@ WebService Language="C#" Class="beltelio.ErrorOrder.ErrorOrderService" %>
