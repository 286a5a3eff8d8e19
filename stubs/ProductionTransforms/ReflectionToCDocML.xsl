<?xml version="1.0" encoding="utf-8"?>
<!-- Stand-in for ReflectionToCDocML.xsl: turns the MRefBuilder stand-in's flat reflection XML
     into the cDoc XML that the cDoc stand-in writes, each member under its containing type. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>
  <xsl:key name="members" match="api[@group='member']" use="@containingType"/>

  <xsl:template match="/reflection">
    <cDoc assembly="{@assembly}">
      <xsl:for-each select="apis/api[@group='type']">
        <type>
          <xsl:copy-of select="@*[name() != 'group'] | *"/>
          <xsl:for-each select="key('members', @id)">
            <member>
              <xsl:copy-of select="@*[name() != 'group' and name() != 'containingType'] | *"/>
            </member>
          </xsl:for-each>
        </type>
      </xsl:for-each>
    </cDoc>
  </xsl:template>
</xsl:stylesheet>
