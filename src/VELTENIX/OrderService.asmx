<%@ WebService Language="C#" Class="beltelio.VELTENIX.OrderServices" %>
