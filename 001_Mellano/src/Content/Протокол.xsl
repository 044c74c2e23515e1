<?xml version="1.0" encoding="utf-8"?>
<!-- Протокол проверки (Файл, СвПоОшибке) в виде HTML-страницы -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/Файл">
    <html>
      <head>
        <title>Протокол проверки <xsl:value-of select="@ИмяОбрабФайла"/></title>
      </head>
      <body>
        <h1>Протокол проверки</h1>
        <p>Файл: <xsl:value-of select="@ИмяОбрабФайла"/></p>
        <p>Программа: <xsl:value-of select="concat(@НаимПрог, ' ', @ВерсПрог)"/></p>
        <p>Количество ошибок: <xsl:value-of select="@КолОш"/></p>
        <xsl:if test="@КодОшОб">
          <p>Код ошибки обработки: <xsl:value-of select="@КодОшОб"/></p>
        </xsl:if>
        <table border="1">
          <tr>
            <th>Код ошибки</th>
            <th>Код серьёзности</th>
            <th>Элемент</th>
            <th>Значение</th>
            <th>Документ</th>
            <th>Идентификатор документа</th>
            <th>Текст ошибки</th>
          </tr>
          <xsl:for-each select="СвПоОшибке">
            <tr>
              <td><xsl:value-of select="@КодОшибки"/></td>
              <td><xsl:value-of select="@КодСерьезн"/></td>
              <td><xsl:value-of select="@ПолОшЭл"/></td>
              <td><xsl:value-of select="@ЗнЭлем"/></td>
              <td><xsl:value-of select="@ИдДокНаим"/></td>
              <td><xsl:value-of select="@ИдДокЗнач"/></td>
              <td><xsl:value-of select="ТекстОш"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
