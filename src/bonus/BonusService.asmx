<%@ WebService Language="C#" Class="beltelio.bonus.BonusService" %>
