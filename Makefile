# One command builds every program and runs all tests: make test
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
RESULTS = tests/bin/results.xml
RUN_TESTS = xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/Sentinel.Tests.dll -noshadow
export MONO_IOMAP = all

build:
	dotnet build Sentinel.slnx

# Tests that fail are run once more on their own (new fixtures): under Mono, X11 now and then drops an event or
# the client's GUI dies; a fault fails both times.
test: build
	@$(RUN_TESTS) -xml $(RESULTS); rc=$$?; \
	python3 -c "import xml.etree.ElementTree as E; a = E.parse('$(RESULTS)').getroot().find('assembly'); print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')"; \
	failed=$$(python3 -c "import xml.etree.ElementTree as E; print(' '.join('-method ' + t.get('type') + '.' + t.get('method') for t in E.parse('$(RESULTS)').iter('test') if t.get('result') == 'Fail'))"); \
	if [ $$rc -ne 0 ] && [ -n "$$failed" ]; then \
		echo "Once more: $$failed"; $(RUN_TESTS) $$failed; rc=$$?; \
	fi; \
	exit $$rc

CLIENT_DIR = 001_Sentinel/bin/Debug/net48

# The local server stand-in on 127.0.0.1 (port 9051 unless PORT is given); XML typed on its input goes to the clients.
# With YDERNUMRE it also answers the client's search on 127.0.0.1:9052 with its port and those ydernumre.
server: build
	mono stubs/LocalServer/bin/Debug/net48/LocalServer.exe $(or $(PORT),9051) $(YDERNUMRE)

# The tray client; stubs/Client.properties is its settings file unless one is already beside the exe.
client: build
	cp -n stubs/Client.properties $(CLIENT_DIR)/
	cd $(CLIENT_DIR) && if [ -n "$$DISPLAY" ]; then mono Client.exe; else xvfb-run -a mono Client.exe; fi

# The tray client with an empty LocalServerHost (new settings each time): it searches 127.0.0.1:9052 for its
# server, choosing by UsedYdernr $(YDERNR).
find-client: build
	printf '<Properties><Property><Key>ClientPort</Key><Value>$(or $(CLIENT_PORT),9050)</Value></Property><Property><Key>DiscoveryAddress</Key><Value>127.0.0.1</Value></Property><Property><Key>UsedYdernr</Key><Value>$(YDERNR)</Value></Property></Properties>' > $(CLIENT_DIR)/Client.properties
	$(MAKE) client

# The journal system stand-in: calls one JournalInterface member of the running client, e.g.
# make journal ARGS='indsaetDiagnose "" L1 12345 AB 0101011234 T90 Sukkersyge'
journal: build
	mono stubs/Journal/bin/Debug/net48/Journal.exe $(ARGS)

# The report services stand-in on 127.0.0.1:$(REPORTS_PORT), serving the *.html reports in $(REPORTS_DIR)
REPORTS_PORT = 8095
REPORTS_DIR = Rapporter
reports: build
	mono stubs/ReportService/bin/Debug/net48/ReportService.exe $(REPORTS_PORT) $(REPORTS_DIR)

.PHONY: build test server client find-client reports journal
