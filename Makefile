# One command builds every program and runs all tests: make test
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
RESULTS = tests/bin/results.xml
export MONO_IOMAP = all

build:
	dotnet build Sentinel.slnx

test: build
	xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/Sentinel.Tests.dll -noshadow -xml $(RESULTS); rc=$$?; \
	python3 -c "import xml.etree.ElementTree as E; a = E.parse('$(RESULTS)').getroot().find('assembly'); print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')"; \
	exit $$rc

.PHONY: build test
