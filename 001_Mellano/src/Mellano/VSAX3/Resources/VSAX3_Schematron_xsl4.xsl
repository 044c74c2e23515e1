<?xml version="1.0" encoding="utf-8"?>
<!--
  VSAX3_Schematron_xsl4: сборка правил Schematron в исполняемую таблицу стилей XSLT 1.0.
  Вход: sch:schema после ExtractSchFromXSD, iso_dsdl_include и iso_abstract_expand.
  Выход: таблица стилей, которая по проверяемому документу пишет только элементы Error
  (их читает VErrors) и на каждую ошибку одно xsl:message (их считает ValidateLogic).
  Загружается из памяти, поэтому ничего не импортирует.
-->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:axsl="http://www.w3.org/1999/XSL/TransformAlias"
    xmlns:sch="http://purl.oclc.org/dsdl/schematron"
    xmlns:usch="http://www.evreniaware.ru/schematron-extensions"
    xmlns:msxsl="urn:schemas-microsoft-com:xslt"
    exclude-result-prefixes="sch usch msxsl">

  <xsl:namespace-alias stylesheet-prefix="axsl" result-prefix="xsl"/>

  <xsl:template match="/">
    <xsl:apply-templates select="sch:schema"/>
  </xsl:template>

  <xsl:template match="sch:schema">
    <!-- Префиксы из sch:ns объявляются на таблице стилей -->
    <xsl:variable name="ns">
      <xsl:for-each select="sch:ns">
        <xsl:element name="{@prefix}:ns" namespace="{@uri}"/>
      </xsl:for-each>
    </xsl:variable>
    <axsl:stylesheet>
      <xsl:copy-of select="msxsl:node-set($ns)/*/namespace::*[name() != 'xml']"/>
      <xsl:attribute name="version">1.0</xsl:attribute>
      <!-- Каждый pattern применяется ко всему документу в своём режиме -->
      <axsl:template match="/">
        <xsl:for-each select="sch:pattern">
          <axsl:apply-templates select="/" mode="{generate-id()}"/>
        </xsl:for-each>
      </axsl:template>
      <xsl:apply-templates select="sch:pattern"/>
      <!-- Позиционный путь узла в виде путей ошибок схемы: /Файл[1]/Док[2]/@Сумма -->
      <axsl:template match="/" mode="usch-path"/>
      <axsl:template match="*" mode="usch-path">
        <axsl:apply-templates select="parent::*" mode="usch-path"/>
        <axsl:value-of select="concat('/', name(), '[', count(preceding-sibling::*[name() = name(current())]) + 1, ']')"/>
      </axsl:template>
      <axsl:template match="@*" mode="usch-path">
        <axsl:apply-templates select="parent::*" mode="usch-path"/>
        <axsl:value-of select="concat('/@', name())"/>
      </axsl:template>
      <axsl:template match="text()" mode="usch-path">
        <axsl:apply-templates select="parent::*" mode="usch-path"/>
        <axsl:text>/text()</axsl:text>
      </axsl:template>
    </axsl:stylesheet>
  </xsl:template>

  <!-- Узел проверяет первое правило pattern, чей context ему подходит -->
  <xsl:template match="sch:pattern">
    <xsl:variable name="mode" select="generate-id()"/>
    <xsl:for-each select="sch:rule">
      <axsl:template>
        <!-- Префиксы, видимые в правиле (объявленные в XSD), нужны его выражениям -->
        <xsl:copy-of select="namespace::*"/>
        <xsl:attribute name="match"><xsl:value-of select="@context"/></xsl:attribute>
        <xsl:attribute name="mode"><xsl:value-of select="$mode"/></xsl:attribute>
        <xsl:attribute name="priority"><xsl:value-of select="last() - position() + 1"/></xsl:attribute>
        <xsl:apply-templates select="sch:let | sch:assert | sch:report"/>
        <axsl:apply-templates select="@*|*" mode="{$mode}"/>
      </axsl:template>
    </xsl:for-each>
    <axsl:template match="/|@*|node()" mode="{$mode}" priority="-2">
      <axsl:apply-templates select="@*|*" mode="{$mode}"/>
    </axsl:template>
  </xsl:template>

  <xsl:template match="sch:let">
    <axsl:variable name="{@name}" select="{@value}"/>
  </xsl:template>

  <xsl:template match="sch:assert">
    <axsl:if test="not({@test})">
      <xsl:call-template name="error"/>
    </axsl:if>
  </xsl:template>

  <xsl:template match="sch:report">
    <axsl:if test="{@test}">
      <xsl:call-template name="error"/>
    </axsl:if>
  </xsl:template>

  <!-- Одна ошибка: xsl:message, затем элемент Error с атрибутами из usch:error -->
  <xsl:template name="error">
    <xsl:variable name="error" select="usch:error"/>
    <xsl:variable name="path">
      <xsl:text>(</xsl:text>
      <xsl:value-of select="$error/@path"/>
      <xsl:if test="not($error/@path)">.</xsl:if>
      <xsl:text>)[1]</xsl:text>
    </xsl:variable>
    <axsl:variable name="usch-text">
      <xsl:choose>
        <xsl:when test="$error">
          <xsl:apply-templates select="$error/node()" mode="text"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:apply-templates select="node()" mode="text"/>
        </xsl:otherwise>
      </xsl:choose>
    </axsl:variable>
    <axsl:message>
      <axsl:value-of select="normalize-space($usch-text)"/>
    </axsl:message>
    <axsl:element name="Error" namespace="">
      <axsl:attribute name="ErrorCode"><xsl:value-of select="$error/@code"/></axsl:attribute>
      <axsl:attribute name="FullPath">
        <axsl:apply-templates select="{$path}" mode="usch-path"/>
      </axsl:attribute>
      <axsl:attribute name="Name">
        <axsl:value-of select="name({$path})"/>
      </axsl:attribute>
      <axsl:attribute name="Value">
        <xsl:if test="$error/@value-of-select">
          <axsl:value-of select="{$error/@value-of-select}"/>
        </xsl:if>
      </axsl:attribute>
      <axsl:attribute name="IdDocName"><xsl:value-of select="$error/@doc-id-caption"/></axsl:attribute>
      <axsl:attribute name="IdDocValue">
        <xsl:if test="$error/@doc-id-path">
          <axsl:value-of select="{$error/@doc-id-path}"/>
        </xsl:if>
      </axsl:attribute>
      <axsl:attribute name="CriticalCode"><xsl:value-of select="@role"/></axsl:attribute>
      <axsl:value-of select="normalize-space($usch-text)"/>
    </axsl:element>
  </xsl:template>

  <xsl:template match="text()" mode="text">
    <axsl:text><xsl:value-of select="."/></axsl:text>
  </xsl:template>

  <xsl:template match="sch:value-of" mode="text">
    <axsl:value-of select="{@select}"/>
  </xsl:template>
</xsl:stylesheet>
